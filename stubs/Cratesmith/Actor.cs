// Replacement for the utility library's actor base, singletons, scene roots and coroutine manager,
// written from the scripts' calls.
using System.Collections;
using UnityEngine;

public class Actor : MonoBehaviour
{
}

/// <summary>
/// One live instance kept across scene loads, made on demand.
/// </summary>
public class DontDestroySingleton<T> : Actor where T : DontDestroySingleton<T>
{
    public static T Get(bool create)
    {
        var instance = FindObjectOfType<T>();
        if (!instance && create)
        {
            var go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);
            instance = go.AddComponent<T>();
        }
        return instance;
    }

    public static T Get(Component context) => Get(true);
}

namespace Cratesmith
{
    /// <summary>
    /// The one T in the loaded scene, made on demand.
    /// </summary>
    public class SceneSingleton<T> : Actor where T : SceneSingleton<T>
    {
        public static T Get(Component context, bool create)
        {
            var instance = FindObjectOfType<T>();
            return instance || !create ? instance : new GameObject(typeof(T).Name).AddComponent<T>();
        }
    }

    public class SceneRoot<T> : Actor where T : SceneRoot<T>
    {
        public static T Get(Component context) => FindObjectOfType<T>();

        public static implicit operator Transform(SceneRoot<T> root) => root.transform;
    }

    /// <summary>
    /// Runs coroutines on behalf of objects that are not behaviours, ending each once its owner is
    /// destroyed or inactive.
    /// </summary>
    public class CoroutineManager : DontDestroySingleton<CoroutineManager>
    {
        public Coroutine StartCoroutineWrapper(MonoBehaviour owner, IEnumerator routine) => StartCoroutine(Wrap(owner, routine));

        public void StopCoroutineWrapper(Coroutine coroutine) => StopCoroutine(coroutine);

        private static IEnumerator Wrap(MonoBehaviour owner, IEnumerator routine)
        {
            while (owner && owner.gameObject.activeInHierarchy && routine.MoveNext())
            {
                yield return routine.Current;
            }
        }
    }
}
