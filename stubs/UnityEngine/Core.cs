// Stand-in for the engine's object model: objects, game objects, components, behaviours and
// translation-only transforms, with the lifecycle messages and Instantiate's copy. Plain; no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    internal static readonly List<GameObject> s_objects = new List<GameObject>();
    internal bool m_destroyed;

    public virtual string name { get; set; }

    public override string ToString() => name;

    public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, Root(original).transform.position, Quaternion.identity);

    /// <summary>
    /// Copies the original's game object and its children as a new root at position, then wakes the copy.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        var copy = CopyTree(Root(original), null, map);
        copy.transform.localPosition = position;
        foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
        {
            CopyFields(pair.Key, pair.Value, typeof(Component), map);
        }
        copy.SetActive(Root(original).activeSelf);
        return (T)map[original];
    }

    /// <summary>
    /// Only game objects can be passed here, and they are queued in Player.s_destroys; Unity's
    /// Destroy also takes components and assets.
    /// </summary>
    public static void Destroy(GameObject obj) => Player.s_destroys.Add(obj);

    public static void DontDestroyOnLoad(Object target) => Root(target).m_keep = true;

    public static T FindObjectOfType<T>() where T : Component => Live<T>().FirstOrDefault();

    internal static IEnumerable<T> Live<T>() => s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<T>()).ToList();

    private static GameObject Root(Object o) => o as GameObject ?? ((Component)o).gameObject;

    private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(source.name) { tag = source.tag, m_activeSelf = parent != null && source.activeSelf };
        copy.transform.SetParent(parent, false);
        copy.transform.localPosition = source.transform.localPosition;
        map[source] = copy;
        map[source.transform] = copy.transform;
        foreach (var component in source.m_components)
        {
            map[component] = copy.AddComponent(component.GetType());
        }
        foreach (var child in source.transform.m_children)
        {
            CopyTree(child.gameObject, copy.transform, map);
        }
        return copy;
    }

    /// <summary>
    /// Copies the serialized fields (public or [SerializeField]; not [NonSerialized], readonly or property backing fields).
    /// </summary>
    private static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
    {
        for (var type = from.GetType(); type != stop; type = type.BaseType)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !f.Name.Contains('<') && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    f.SetValue(to, Clone(f.GetValue(from), map));
                }
            }
        }
    }

    private static object Clone(object value, Dictionary<Object, Object> map)
    {
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
        {
            return value;
        }
        if (value is Object o)
        {
            return map.TryGetValue(o, out var copy) ? copy : o;
        }
        if (value is IList list)
        {
            var result = (IList)(value is Array array ? array.Clone() : Activator.CreateInstance(value.GetType(), list));
            for (var i = 0; i < list.Count; i++)
            {
                result[i] = Clone(list[i], map);
            }
            return result;
        }
        var clone = RuntimeHelpers.GetUninitializedObject(value.GetType());
        CopyFields(value, clone, typeof(object), map);
        return clone;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> m_components = new List<Component>();
    internal bool m_activeSelf = true;
    internal bool m_keep;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        s_objects.Add(this);
    }

    public Transform transform { get; }
    /// <summary>
    /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not defined
    /// in the project.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => m_activeSelf;
    public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        var was = activeInHierarchy;
        m_activeSelf = value;
        if (!was && activeInHierarchy)
        {
            Activate(this);
        }
        else if (was && !activeInHierarchy)
        {
            Deactivate(this);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        m_components.Add(component);
        if (activeInHierarchy)
        {
            Wake(component);
        }
        return component;
    }

    public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var found = new List<T>();
        Collect(this, includeInactive, found);
        return found.ToArray();
    }

    private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
    {
        if (!includeInactive && !go.activeInHierarchy)
        {
            return;
        }
        found.AddRange(go.m_components.OfType<T>());
        foreach (var child in go.transform.m_children)
        {
            Collect(child.gameObject, includeInactive, found);
        }
    }

    /// <summary>
    /// Awake (the first time) then OnEnable, component by component and down the hierarchy,
    /// skipping what turns inactive meanwhile.
    /// </summary>
    private static void Activate(GameObject go)
    {
        foreach (var component in go.m_components.ToList())
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            Wake(component);
        }
        foreach (var child in go.transform.m_children.ToList())
        {
            if (go.activeInHierarchy && child.gameObject.activeInHierarchy)
            {
                Activate(child.gameObject);
            }
        }
    }

    private static void Wake(Component component)
    {
        if (!component.m_awoken)
        {
            component.m_awoken = true;
            Player.Send(component, "Awake");
        }
        if (component.gameObject.activeInHierarchy && !component.m_enabled)
        {
            component.m_enabled = true;
            Player.Send(component, "OnEnable");
        }
    }

    internal static void Deactivate(GameObject go)
    {
        foreach (var component in go.m_components.Where(c => c.m_enabled).ToList())
        {
            component.m_enabled = false;
            Player.Send(component, "OnDisable");
            Player.s_coroutines.RemoveAll(c => c.m_owner == component);
        }
        foreach (var child in go.transform.m_children.Where(c => c.gameObject.m_activeSelf).ToList())
        {
            Deactivate(child.gameObject);
        }
    }
}

public class Component : Object
{
    internal bool m_awoken;
    internal bool m_enabled;
    internal bool m_started;

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

    public T GetComponentInParent<T>() where T : class
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var found = t.gameObject.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

public class Behaviour : Component
{
    /// <summary>
    /// Setting enabled here sends no OnEnable or OnDisable and changes nothing else, unlike Unity,
    /// which calls them and stops updates for a disabled behaviour.
    /// </summary>
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { m_owner = this, m_routine = routine };
        if (Player.Resume(coroutine))
        {
            Player.s_coroutines.Add(coroutine);
        }
        return coroutine;
    }

    public void StopCoroutine(Coroutine coroutine) => Player.s_coroutines.Remove(coroutine);
}

public class Transform : Component
{
    internal readonly List<Transform> m_children = new List<Transform>();
    private Transform m_parent;

    public Vector3 localPosition;

    public Transform parent => m_parent;
    public Vector3 position
    {
        get => m_parent == null ? localPosition : m_parent.position + localPosition;
        set => localPosition = m_parent == null ? value : value - m_parent.position;
    }
    /// <summary>
    /// These are always world up and no rotation, because transforms here only translate; in Unity
    /// both follow the object's rotation.
    /// </summary>
    public Vector3 up => Vector3.up;
    public Quaternion rotation => Quaternion.identity;

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        var world = position;
        m_parent?.m_children.Remove(this);
        m_parent = parent;
        parent?.m_children.Add(this);
        if (worldPositionStays)
        {
            position = world;
        }
    }

    /// <summary>
    /// These add or subtract the position and leave directions unchanged, ignoring rotation and
    /// scale, which Unity's versions apply.
    /// </summary>
    public Vector3 TransformPoint(Vector3 point) => position + point;

    public Vector3 InverseTransformPoint(Vector3 point) => point - position;

    public Vector3 TransformDirection(Vector3 direction) => direction;

    public Vector3 InverseTransformDirection(Vector3 direction) => direction;
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Awake and OnEnable are not sent to the new instance here, unlike Unity, which calls both
    /// when creating it.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public class RequireComponent : Attribute
{
    /// <summary>
    /// The required type is ignored: AddComponent here never adds it, unlike Unity, which adds the
    /// required component first.
    /// </summary>
    public RequireComponent(Type type)
    {
    }
}

public class Coroutine
{
    internal MonoBehaviour m_owner;
    internal IEnumerator m_routine;
    internal int m_tick;
    internal float m_until;
}

public class WaitForSeconds
{
    internal readonly float m_seconds;

    public WaitForSeconds(float seconds)
    {
        m_seconds = seconds;
    }
}

public class WaitForFixedUpdate
{
}

public class WaitForEndOfFrame
{
}
