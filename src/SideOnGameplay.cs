using Cratesmith;

/// <summary>
/// Root of the side-on part of the game scene: the catapult, the house front and pieces in flight.
/// </summary>
public class SideOnGameplay : SceneRoot<SideOnGameplay>
{
    public void AddToSideOn(AFurniture piece)
    {
        piece.transform.SetParent(transform, true);
    }
}
