/*
 * Tuning for the catapult: spawn height, charge time, snap-back acceleration, and curves mapping
 * shot power 0..1 to launch speed and spin.
 */
using Cratesmith;
using UnityEngine;

public class ACatapultSettings : SettingsAsset<ACatapultSettings>
{
    [System.Serializable]
    public class Reference : SettingsReference<ACatapultSettings> {}

    public AFurniture testProjectile;
    public float projectileSpawnHeight = 1f;
    public float shotChargeTime = 2f;
    /// <summary>
    /// By default, power 0 gives 5 and power 1 gives 10, linearly.
    /// </summary>
    public AnimationCurve speedVsShotPower = AnimationCurve.Linear(0, 5f, 1f, 10f);
    public AnimationCurve spinVsShotPower = AnimationCurve.Linear(0, -30f, 1f, -100f);
    public float snapBackAccelrate = 10f;
}
