/*
 * House width and height used to normalise entry positions and draw its gizmo.
 */
using System;
using Cratesmith;
using UnityEngine;

public class AHouseSettings : SettingsAsset<AHouseSettings>
{
    [Serializable]
    public class Reference : SettingsReference<AHouseSettings> {}

    [SerializeField]
    public Vector2 size = new Vector2(1, 1);
}
