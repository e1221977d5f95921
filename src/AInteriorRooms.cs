/*
 * Plays interior rooms one after another: every child interior starts disabled, is queued in child
 * order, and the first is started at once. Update waits until the game manager reports all
 * furniture moved and every projectile has settled. A single ending coroutine then plays a
 * fanfare, waits two seconds and advances. Advancing hides the old room, destroys all projectile
 * furniture and activates the next room. When the queue is empty, it shows the end menu and
 * disables this component.
 */
using System.Collections;
using System.Collections.Generic;
using Cratesmith;
using UnityEngine;

public class AInteriorRooms : Actor
{
    public AHouseInterior currentRoom { get; private set; }
    Queue<AHouseInterior> rooms;
    GameManager m_gameManager;
    Coroutine m_endingCoroutine;

    void Awake()
    {
        m_gameManager = SceneSingleton<GameManager>.Get(this, true);

        // true includes inactive children, so rooms already disabled in the scene are still
        // queued.
        var houseInteriors = GetComponentsInChildren<AHouseInterior>(true);
        foreach (var room in houseInteriors)
        {
            room.gameObject.SetActive(false);
        }
        rooms = new Queue<AHouseInterior>(houseInteriors);

        StartNextRoom();
    }

    void StartNextRoom()
    {
        if (rooms.Count == 0)
        {
            AUIEndGameMenu.current.gameObject.SetActive(true);
            enabled = false;
            return;
        }

        if (currentRoom)
        {
            currentRoom.gameObject.SetActive(false);
        }

        // The loop runs over a copy of the shared set while projectiles are destroyed.
        using (var furniture = AFurniture.all.GetTempListCopy())
        {
            foreach (var f in furniture)
            {
                if (f.furnitureType == AFurniture.FurnitureType.Projectile)
                    Destroy(f.gameObject);
            }
        }

        currentRoom = rooms.Dequeue();
        currentRoom.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!m_gameManager.allFurnitureMoved)
            return;

        foreach (var f in AFurniture.all)
        {
            if (f.furnitureType == AFurniture.FurnitureType.Projectile && !f.settled)
                return;
        }

        // This guard stops a second ending from starting during the two-second wait.
        if (m_endingCoroutine != null)
            return;

        m_endingCoroutine = StartCoroutine(EndCoroutine());
    }

    IEnumerator EndCoroutine()
    {
        Instantiate(SceneSingleton<GameManager>.Get(this, true).roundEndFanfare);
        yield return new WaitForSeconds(2);
        StartNextRoom();

        // Clearing the handle lets the next room end in its turn.
        m_endingCoroutine = null;
    }
}
