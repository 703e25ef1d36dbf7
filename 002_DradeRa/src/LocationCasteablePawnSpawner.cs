/*
 * Spawns a pawn either at the cast target or at the base spawn point, as a serialized flag
 * chooses, and can optionally turn it along the horizontal direction from the cast start to the
 * target. The indication is always placed on the target point. The destination is always the
 * target position, whatever the pawn target type.
 */
using UnityEngine;

/// <summary>
/// Casteable pawn that targets a location instead of a direction: placed at (or rotated
/// toward) the cast target point.
/// </summary>
public class LocationCasteablePawnSpawner : CasteablePawnSpawner
{
    [SerializeField] bool _spawnAtTargetLocation;
    [SerializeField] bool _rotatePawnToDirection;

    public override ICasteablePawn SpawnPawn(CastData castData)
    {
        GameObject pawn = Instantiate(_casteablePawn.PawnPrefab);
        // With _spawnAtTargetLocation false, the pawn uses the base class spawn point, which
        // depends on the spawn position type and the spawn offset.
        pawn.transform.position = _spawnAtTargetLocation ? castData.TargetPosition : GetPawnSpawnPoint(castData);
        if (_rotatePawnToDirection)
            RotatePawnToDirection(pawn.transform, castData);

        return pawn.GetComponent<ICasteablePawn>();
    }

    public override void SpawnIndication(CastData castData, Transform parent, float skillshotRange = 0)
    {
        if (_casteablePawn.PawnIndicationPrefab == null)
            return;

        GameObject pawnIndication = Instantiate(_casteablePawn.PawnIndicationPrefab);
        pawnIndication.transform.position = castData.TargetPosition;

        if (pawnIndication.TryGetComponent(out IndicatorFollowOwner indicatorFollowOwner))
            indicatorFollowOwner.SetTransformToFollow(parent, castData.TargetPosition);

        // No skillshot range is passed, so the shape is resolved with a range of 0.
        InitializeIndication(pawnIndication, castData);
    }

    public override Vector3 GetPawnInitialPosition(CastData castData)
    {
        return castData.InitialCastingPosition;
    }

    public override Vector3 GetPawnDirection(CastData castData)
    {
        var direction = castData.TargetPosition - GetPawnInitialPosition(castData);
        direction.y = 0f;
        direction.Normalize();

        return direction;
    }

    public override Vector3 CheckDestination(CastData castData)
    {
        return castData.TargetPosition;
    }
}
