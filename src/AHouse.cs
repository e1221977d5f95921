/*
 * Exterior house that passes furniture entering its sensor on to the interior. The entry point is
 * normalised by the house size and given to the current interior's ShootIntoHouse. The gizmo draws
 * a box of that size standing on the transform.
 */
using UnityEngine;
using Cratesmith;

public class AHouse : Actor
{
    public AHouseSettings.Reference settings = new AHouseSettings.Reference();

    [SerializeField] 
    private FurnitureSensor m_furnatureEntrySensor;

    private void Awake()
    {
        m_furnatureEntrySensor.onEnter += OnEnter;
    }

    private void OnEnter(AFurniture furniture)
    {
        var size = settings.value.size;

        var relativePos = transform.InverseTransformPoint(furniture.transform.position);
        // x is scaled to -1..1 across the width and y to 0..1 up the height. For example, local
        // (0.5, 1) in a 1×2 house gives (1, 0.5).
        var intermediatePos = new Vector2(relativePos.x / size.x * 2.0f, relativePos.y / size.y);

        var houseInterior = SceneRoot<InteriorGameplay>.Get(this).houseInterior;

        Debug.Log(string.Format("interior:{0} relativePos:{1} intermediatePos:{2}", houseInterior, relativePos, intermediatePos));

        houseInterior.ShootIntoHouse(furniture, intermediatePos);
    }
    void OnDrawGizmosSelected()
    {
        var size = settings.value.size;
        Gizmos.DrawWireCube(transform.position + transform.up*size.y/2f, size.XY_());
    }
}
