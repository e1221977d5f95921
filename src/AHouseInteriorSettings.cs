/*
 * Interior room size used to place furniture entering the room and to draw its gizmo.
 */
using System;
using Cratesmith;
using UnityEngine;

public class AHouseInteriorSettings : SettingsAsset<AHouseInteriorSettings> 
{
    [Serializable]
    public class Reference : SettingsReference<AHouseInteriorSettings> {}

    public Vector3 size = Vector3.one;
}
