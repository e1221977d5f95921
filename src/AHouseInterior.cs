/*
 * Interior room that registers itself with the interior gameplay root when enabled. One frame
 * later it turns every child furniture piece into a target and hands that set to the game manager.
 * ShootIntoHouse maps a normalised entry point into the room, lets the piece pass through one-way
 * colliders, marks it as in the house, frees its constraints and starts its interior transition.
 */
using System.Collections;
using System.Collections.Generic;
using Cratesmith;
using UnityEngine;

public class AHouseInterior : Actor
{
    public AHouseInteriorSettings.Reference settings = new AHouseInteriorSettings.Reference();
    public readonly HashSet<AFurniture> targets = new HashSet<AFurniture>();

    private InteriorGameplay m_interiorRoot;

    private void Awake()
    {
        m_interiorRoot = SceneRoot<InteriorGameplay>.Get(this);
    }

    void OnEnable()
    {
        StartCoroutine(SetupCoroutine());
    }

    IEnumerator SetupCoroutine()
    {
        m_interiorRoot.AddToInterior(this);
        m_interiorRoot.houseInterior = this;
        // Creating targets waits one frame after the room has registered itself.
        yield return null;
        CreateTargets();
    }

    private void CreateTargets()
    {
        var gameManager = SceneSingleton<GameManager>.Get(this, true);

        // The set is rebuilt on each enable, so re-enabling a room does not duplicate entries.
        targets.Clear();
        using (var furniture = gameObject.GetComponentsInChildrenTempList<AFurniture>())
        {
            foreach (var piece in furniture)
            {
                targets.Add(piece);
                piece.SetType(AFurniture.FurnitureType.Target);
            }
        }

        gameManager.SetFurnatureToThrow(targets);
    }
    
    public void ShootIntoHouse(AFurniture furniture, Vector2 intermediatePos)
    {
        using (var oneWays = gameObject.GetComponentsInChildrenTempList<FurnatureOneWayCollider>())
        {
            foreach (var col in oneWays)
            {
                // Each one-way collider temporarily ignores collisions with this piece so it can
                // pass through.
                col.PreventCollisions(furniture);
            }
        }

        var size = settings.value.size;
        // x is scaled back to half the width, so 1 maps to size.x/2. y is squared before scaling
        // by height, so an entry at 0.5 of the house height lands at 0.25 × size.y.
        var scaledPosition = new Vector2(intermediatePos.x * size.x / 2.0f, intermediatePos.y * intermediatePos.y * size.y);
        var interiorPos = transform.TransformPoint(scaledPosition.XY_());

        Debug.Log(string.Format("scaledPos:{0} interiorPos:{1}", scaledPosition, interiorPos));

        m_interiorRoot.AddToInterior(furniture);
        furniture.inHouse = true;

        // Constraints are cleared so the piece can now move and turn in full 3D.
        furniture.rigidBody.constraints = RigidbodyConstraints.None;
        furniture.DoInteriorTransition(interiorPos);
    }
    void OnDrawGizmosSelected()
    {
        var size = settings.value.size;
        Gizmos.DrawWireCube(transform.position + transform.up*size.y/2f, size);
    }
}
