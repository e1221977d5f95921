using System.Collections.Generic;
using Cratesmith;
using UnityEngine;

/// <summary>
/// Holds the pieces of the open room still to be thrown, in order. The first is the current target.
/// </summary>
public class GameManager : SceneSingleton<GameManager>
{
    public GameObject scoreUpSfx;
    public GameObject roundEndFanfare;

    private readonly List<AFurniture> m_toThrow = new List<AFurniture>();

    public AFurniture furnitureTarget { get; private set; }
    public AFurniture furnitureProjectile { get; set; }
    public bool allFurnitureMoved { get; private set; }

    public void SetFurnatureToThrow(IEnumerable<AFurniture> pieces)
    {
        m_toThrow.Clear();
        m_toThrow.AddRange(pieces);
        UpdateTarget();
    }

    public void MarkProjectileFired(AFurniture piece)
    {
        m_toThrow.Remove(piece);
        UpdateTarget();
    }

    private void UpdateTarget()
    {
        furnitureTarget = m_toThrow.Count > 0 ? m_toThrow[0] : null;
        allFurnitureMoved = m_toThrow.Count == 0;
    }
}
