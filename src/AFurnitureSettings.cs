/*
 * Shared furniture tuning: materials for the interior, target and focused-target looks, a physics
 * material, thresholds and a timeout for the landing check, and a per-type list of material and
 * kinematic-trigger options.
 */
using System;
using Cratesmith;
using UnityEngine;

public class AFurnitureSettings : SettingsAsset<AFurnitureSettings>
{
    [Serializable]
    public class Reference : SettingsReference<AFurnitureSettings>
    {
    }

    [Serializable]
    public class FurnitureType
    {
        public Material materialOverride;
        public bool isKiematicTrigger;
    }

    [Serializable]
    public class FurnitureTypeList : SerializableEnumList<AFurniture.FurnitureType, FurnitureType>
    {
    }

    public Material interiorMaterial;
    public Material targetMaterial;
    public PhysicMaterial physMaterial;
    public Material focusedTargetMaterial;

    /// <summary>
    /// settledTime is how long the speeds must stay below settleSpeed, and settleTimeout caps the
    /// whole landing wait in seconds.
    /// </summary>
    public float settledTime = 0.125f;
    public float settleSpeed = 0.05f;
    public FurnitureTypeList furnitureTypes = new FurnitureTypeList();
    public float settleTimeout = 5f;
}
