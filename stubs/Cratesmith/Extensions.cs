// Replacement for the utility library's extension methods, written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cratesmith;

public class TempList<T> : List<T>, IDisposable
{
    public TempList(IEnumerable<T> items) : base(items)
    {
    }

    public void Dispose() => Clear();
}

public static class Extensions
{
    public static Vector2 XY(this Vector3 v) => new Vector2(v.x, v.y);

    public static Vector2 XZ(this Vector3 v) => new Vector2(v.x, v.z);

    public static Vector3 X_Z(this Vector3 v) => new Vector3(v.x, 0, v.z);

    public static Vector3 XY_(this Vector2 v) => new Vector3(v.x, v.y, 0);

    /// <summary>
    /// Degrees anticlockwise from +x.
    /// </summary>
    public static float ToAngle(this Vector2 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

    public static Vector2 AngleToVector2(this float degrees) => new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad));

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

    public static TempList<T> GetComponentsInChildrenTempList<T>(this GameObject go) => new TempList<T>(go.GetComponentsInChildren<T>());

    public static TempList<T> GetComponentsInChildrenTempList<T>(this Component component) => component.gameObject.GetComponentsInChildrenTempList<T>();

    public static TempList<T> GetTempListCopy<T>(this IEnumerable<T> items) => new TempList<T>(items);

    public static void IgnoreCollisionsWith(this Rigidbody body, Collider other, bool ignore)
    {
        foreach (var collider in body.GetComponentsInChildren<Collider>())
        {
            Physics.IgnoreCollision(collider, other, ignore);
        }
    }
}
