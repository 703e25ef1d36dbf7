using UnityEngine;

/// <summary>
/// Define the data of a pawn.
/// </summary>
public struct CasteablePawnData
{
    /// <summary>
    /// Passed by value, but the copies still share the Actor and SO references.
    /// </summary>
    public CasteablePawnSO CasteablePawn;
    /// <summary>
    /// Spawn position of the pawn.
    /// </summary>
    public Vector3 initialPosition;
    /// <summary>
    /// Direction of the pawn.
    /// </summary>
    public Vector3 targetPosition;
    public Vector3 spawnPosition;
    public Vector3 direction;
    /// <summary>
    /// No unit, sign or bound is enforced on range or width.
    /// </summary>
    public float range;
    public float width;
    /// <summary>
    /// Owner of the projectile.
    /// </summary>
    public Actor owner;
    /// <summary>
    /// Target of the projectile.
    /// </summary>
    public Actor target;
    public IDamageSource damageSource;
    public Team ownerTeam;
    public TargetingData targetingData;
}
