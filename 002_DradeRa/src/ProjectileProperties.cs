/*
 * Serialized projectile settings. Range and width are converted to Unity units each time they are
 * read, and the speed is returned unconverted.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class ProjectileProperties
{
    [SerializeField] private bool  _isGlobal;
    [SerializeField, Tooltip("Ignored when Is Global is on: each shot travels from its spawn point until it leaves the full map."), FormerlySerializedAs("_travelDistance")] private float _range;
    [SerializeField] private float _projectileSpeedOutgoing;
    [SerializeField] private float _projectileWidth;

    public bool isGlobal => _isGlobal;
    /// <summary>
    /// The conversion happens in the getter, so the serialized value stays in its authored units.
    /// </summary>
    public float range => EasingUtil.EspaceLolToUni(_range);
    /// <summary>
    /// Callers convert the speed themselves, as ProjectileMovementDispatcher and
    /// ProjectileWallDetection do with EasingUtil.EspaceLolToUni.
    /// </summary>
    public float projectileSpeedOutgoing => _projectileSpeedOutgoing;
    public float projectileWidth => EasingUtil.EspaceLolToUni(_projectileWidth);
}
