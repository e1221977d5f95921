using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a trigger collider and tells when a piece starts and stops overlapping it. A piece with
/// several colliders is counted per collider, so it enters once and exits once.
/// </summary>
public class FurnitureSensor : MonoBehaviour
{
    /// <summary>
    /// Whether trigger colliders of pieces count.
    /// </summary>
    public bool detectTriggers;

    public event Action<AFurniture> onEnter;
    public event Action<AFurniture> onExit;

    private readonly Dictionary<AFurniture, int> m_inside = new Dictionary<AFurniture, int>();

    public bool Contains(AFurniture piece)
    {
        return m_inside.ContainsKey(piece);
    }

    private void OnTriggerEnter(Collider other)
    {
        var piece = PieceOf(other);
        if (piece == null)
        {
            return;
        }

        m_inside.TryGetValue(piece, out var count);
        m_inside[piece] = count + 1;
        if (count == 0 && onEnter != null)
        {
            onEnter(piece);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var piece = PieceOf(other);
        if (piece == null || !m_inside.TryGetValue(piece, out var count))
        {
            return;
        }

        if (count > 1)
        {
            m_inside[piece] = count - 1;
            return;
        }

        m_inside.Remove(piece);
        if (onExit != null)
        {
            onExit(piece);
        }
    }

    private AFurniture PieceOf(Collider other)
    {
        return other.isTrigger && !detectTriggers ? null : other.GetComponentInParent<AFurniture>();
    }
}
