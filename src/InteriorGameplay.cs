using Cratesmith;
using UnityEngine;

/// <summary>
/// Root of the interior part of the game scene: the rooms and the pieces shot into them.
/// </summary>
public class InteriorGameplay : SceneRoot<InteriorGameplay>
{
    /// <summary>
    /// The open room, which pieces entering the house are shot into.
    /// </summary>
    public AHouseInterior houseInterior { get; set; }

    public void AddToInterior(Component component)
    {
        component.transform.SetParent(transform, true);
    }
}
