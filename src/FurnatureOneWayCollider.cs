/*
 * Temporarily lets one furniture piece pass through a set of solid colliders. Awake collects the
 * non-trigger colliders under the root and hooks logging onto the required sensor.
 * PreventCollisions makes the piece's rigidbody ignore each collected collider, then a coroutine
 * restores collisions once the piece has stayed outside the sensor for five fixed steps in a row.
 * Each call runs its own coroutine.
 */
using System;
using System.Collections.Generic;
using Cratesmith;
using UnityEngine;

[RequireComponent(typeof(FurnitureSensor))]
public class FurnatureOneWayCollider : MonoBehaviour
{
    [SerializeField]
    private Transform m_colliderRoot;
    private readonly List<Collider> m_colliders = new List<Collider>();
    private FurnitureSensor m_sensor;

    private Transform root
    {
        // Falls back to this object's transform when no collider root is assigned.
        get { return m_colliderRoot != null ? m_colliderRoot : transform; }
    }

    private void Awake()
    {
        m_sensor = gameObject.GetOrAddComponent<FurnitureSensor>();
        m_sensor.detectTriggers = false;
        m_sensor.onEnter += furniture =>
        {
            Debug.Log(furniture.name + " entered " + name);
        };
        m_sensor.onExit += furniture =>
        {
            Debug.Log(furniture.name + " exited " + name);
        };
        

        using (var colliders = root.GetComponentsInChildrenTempList<Collider>())
        {
            foreach (var col in colliders)
            {
                // Trigger colliders never block, so only solid ones are collected.
                if (!col.isTrigger)
                {
                    m_colliders.Add(col);
                }
            }
        }
    }

    private void BeginIgnore(AFurniture obj)
    {
        Debug.Log(string.Format("Disabling collision between {0} and {1}", name, obj));
        foreach (var col in m_colliders)
        {
            obj.rigidBody.IgnoreCollisionsWith(col, true);
        }
    }

    public void PreventCollisions(AFurniture obj)
    {
        StartCoroutine(PreventCoroutine(obj));
    }

    private System.Collections.IEnumerator PreventCoroutine(AFurniture obj)
    {
        BeginIgnore(obj);

        // Five fixed steps, which is 0.1 s at the default 0.02 s step.
        var CLEAR_TIME = Time.fixedDeltaTime*5f;
        var time = 0f;

        do
        {
            yield return new WaitForFixedUpdate();
            // Any step with the piece still inside resets the timer, so collisions come back only
            // after a continuous absence.
            if (m_sensor.Contains(obj))
            {
                time = 0;
            }
            else
            {
                time += Time.fixedDeltaTime;
            }
        } while (time < CLEAR_TIME);

        EndIgnore(obj);
    }

    private void EndIgnore(AFurniture obj)
    {
        Debug.Log(string.Format("Restoring collision between {0} and {1}", name, obj));
        foreach (var col in m_colliders)
        {
            obj.rigidBody.IgnoreCollisionsWith(col, false);
        }
    }
}
