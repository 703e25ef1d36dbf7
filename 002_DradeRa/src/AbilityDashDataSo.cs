/*
 * Holds tuning for a dash ability as an asset. The distances and speed are stored raw and passed
 * through EasingUtil.EspaceLolToUni on every read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilityDashData", menuName = "ScriptableObjects/Abilities/DashData",
    order = 1)]
public class AbilityDashDataSO : AbilityDataSO
{
    [SerializeField] private float minDashDistance = 50;
    [SerializeField] private float maxDashDistance = 400;
    [SerializeField] private float dashSpeed = 1100;

    public float indicatorWidth = 2;
    public bool canDashThroughWalls = true;
    public bool compressAnimationWhenBlocked = true;

    /// <summary>
    /// Read these properties rather than the raw fields, which stay unconverted.
    /// </summary>
    public float MinDashDistance => EasingUtil.EspaceLolToUni(minDashDistance);
    public float MaxDashDistance => EasingUtil.EspaceLolToUni(maxDashDistance);
    public float DashSpeed => EasingUtil.EspaceLolToUni(dashSpeed);
}
