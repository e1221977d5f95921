// Stand-in for the engine's physics: gravity on rigidbodies, axis-aligned box colliders that stop a
// body before it overlaps, trigger pairs, ignored pairs, and the collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

[Flags]
public enum RigidbodyConstraints
{
    None = 0,
    FreezePositionZ = 8,
    FreezeRotationX = 16,
    FreezeRotationY = 32
}

public enum CollisionDetectionMode
{
    Discrete,
    ContinuousSpeculative
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;
    public bool isKinematic;
    public RigidbodyConstraints constraints;
    public CollisionDetectionMode collisionDetectionMode;

    public void MovePosition(Vector3 position) => transform.position = position;
}

public class PhysicMaterial : Object
{
}

public class Collider : Component
{
    public bool isTrigger;
    public PhysicMaterial material;

    public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
}

public class Collision
{
    public Vector3 relativeVelocity { get; internal set; }
}

public static class Physics
{
    private static readonly Vector3 s_gravity = new Vector3(0, -9.81f, 0);
    private static readonly HashSet<(Collider, Collider)> s_ignored = new HashSet<(Collider, Collider)>();
    private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
    private static HashSet<(Collider, Collider)> s_triggers = new HashSet<(Collider, Collider)>();

    public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
    {
        if (ignore)
        {
            s_ignored.Add((a, b));
            s_ignored.Add((b, a));
        }
        else
        {
            s_ignored.Remove((a, b));
            s_ignored.Remove((b, a));
        }
    }

    /// <summary>
    /// One step: each dynamic body falls and moves unless a solid collider of it would overlap
    /// another's, in which case it stops; then trigger pairs that begin or end are told.
    /// </summary>
    internal static void Simulate()
    {
        var colliders = Object.Live<BoxCollider>().ToList();
        var touching = new HashSet<(Collider, Collider)>();
        foreach (var body in Object.Live<Rigidbody>().Where(b => !b.isKinematic))
        {
            body.velocity += s_gravity * Time.fixedDeltaTime;
            if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                body.velocity.z = 0;
            }
            var step = body.velocity * Time.fixedDeltaTime;
            var hits = colliders.Where(a => !a.isTrigger && a.attachedRigidbody == body)
                .SelectMany(a => colliders.Where(b => !b.isTrigger && b.attachedRigidbody != body && !s_ignored.Contains((a, b)) && Overlap(a, step, b)).Select(b => ((Collider)a, (Collider)b)))
                .ToList();
            if (hits.Count == 0)
            {
                body.transform.position += step;
                continue;
            }
            foreach (var (a, b) in hits.Where(touching.Add).Where(h => !s_touching.Contains(h)).ToList())
            {
                var collision = new Collision { relativeVelocity = body.velocity - (b.attachedRigidbody ? b.attachedRigidbody.velocity : Vector3.zero) };
                Player.Send(a.gameObject, "OnCollisionEnter", collision);
                Player.Send(b.gameObject, "OnCollisionEnter", collision);
            }
            body.velocity = body.angularVelocity = Vector3.zero;
        }
        s_touching = touching;

        var triggers = new HashSet<(Collider, Collider)>(colliders.SelectMany(a => colliders.Where(b => (a.isTrigger || b.isTrigger)
            && (a.attachedRigidbody || b.attachedRigidbody) && a.attachedRigidbody != b.attachedRigidbody
            && !s_ignored.Contains((a, b)) && Overlap(a, Vector3.zero, b)).Select(b => ((Collider)a, (Collider)b))));
        foreach (var (a, b) in triggers.Except(s_triggers).ToList())
        {
            Player.Send(a.gameObject, "OnTriggerEnter", b);
        }
        foreach (var (a, b) in s_triggers.Except(triggers).ToList())
        {
            Player.Send(a.gameObject, "OnTriggerExit", b);
        }
        s_triggers = triggers;
    }

    private static bool Overlap(BoxCollider a, Vector3 shift, BoxCollider b)
    {
        var d = a.transform.TransformPoint(a.center) + shift - b.transform.TransformPoint(b.center);
        var s = a.size + b.size;
        return Math.Abs(d.x) * 2 < s.x && Math.Abs(d.y) * 2 < s.y && Math.Abs(d.z) * 2 < s.z;
    }
}
