/*
 * Places a pawn at the base spawn point and turns it along a horizontal direction. The indication
 * is set at the same spot, at the height where the cast began, and may be stretched along z to the
 * skillshot range. The direction runs to the target from either the pawn's initial position
 * (Location targets) or the cast start (Direction targets). CheckDestination gives the target
 * itself for Location targets, or a point one unit along the direction for Direction targets.
 */
using UnityEngine;

/// <summary>
/// Casteable pawn that orients itself along its activation direction, where the target either
/// defines a direction or a location along it.
/// </summary>
public class DirectionalCasteablePawnSpawner : CasteablePawnSpawner
{
    public override ICasteablePawn SpawnPawn(CastData castData)
    {
        Vector3 spawnPoint = GetPawnSpawnPoint(castData);
        GameObject pawn = Instantiate(_casteablePawn.PawnPrefab);
        pawn.transform.position = spawnPoint;
        RotatePawnToDirection(pawn.transform, castData);

        return pawn.GetComponent<ICasteablePawn>();
    }

    public override void SpawnIndication(CastData castData, Transform parent, float skillshotRange = 0)
    {
        if (_casteablePawn.PawnIndicationPrefab == null)
            return;

        Vector3 spawnPoint = GetPawnSpawnPoint(castData);
        // The indication is flattened to the height where the cast began, so a vertical spawn
        // offset does not lift it off the ground.
        spawnPoint.y = castData.InitialCastingPosition.y;

        Vector3 direction = GetPawnDirection(castData);

        GameObject pawnIndication = Instantiate(_casteablePawn.PawnIndicationPrefab);
        pawnIndication.transform.position = spawnPoint;
        pawnIndication.transform.LookAt(spawnPoint + direction);

        if (_casteablePawn.ResizeIndicator)
        {
            // A range of 0 keeps the prefab's own z scale; a range of 8 gives a z scale of 8,
            // while x and y stay unchanged.
            float indicatorLength = skillshotRange == 0 ? pawnIndication.transform.localScale.z : skillshotRange;
            var newScale = new Vector3(pawnIndication.transform.localScale.x, pawnIndication.transform.localScale.y, indicatorLength);
            // When the prefab has a PawnResizing component, that component applies the new scale
            // instead of the transform being set directly.
            if (pawnIndication.TryGetComponent(out PawnResizing pawnResizing))
                pawnResizing.Resize(newScale);
            else
                pawnIndication.transform.localScale = newScale;
        }

        if (pawnIndication.TryGetComponent(out IndicatorFollowOwner indicatorFollowOwner))
            indicatorFollowOwner.SetTransformToFollow(parent, _casteablePawn.SpawnOffset);

        InitializeIndication(pawnIndication, castData, skillshotRange);
    }

    public override Vector3 GetPawnInitialPosition(CastData castData)
    {
        Vector3 initialPosition = default;
        // AfterCastTime measures from where the caster is now, and BeforeCastTime from where the
        // cast started. Any other value gives the zero vector.
        switch (_casteablePawn.PawnSpawnPositionType)
        {
            case PawnSpawnPositionEnum.AfterCastTime:
                initialPosition = _spellCaster.transform.position;
                break;
            case PawnSpawnPositionEnum.BeforeCastTime:
                initialPosition = castData.InitialCastingPosition;
                break;
        }

        return initialPosition;
    }

    public override Vector3 GetPawnDirection(CastData castData)
    {
        Vector3 direction = default;
        switch (_casteablePawn.PawnTargetType)
        {
            case PawnTargetEnum.Location:
                // Location targets measure from GetPawnInitialPosition, so they follow the spawn
                // position type; Direction targets always measure from the cast start.
                direction = castData.TargetPosition - GetPawnInitialPosition(castData);
                break;
            case PawnTargetEnum.Direction:
                direction = castData.TargetPosition - castData.InitialCastingPosition;
                break;
        }
        // Horizontal plane only.
        direction.y = 0f;
        // Unity's Normalize turns a near-zero vector into zero, so a target straight above or at
        // the origin gives no direction.
        direction.Normalize();

        return direction;
    }

    public override Vector3 CheckDestination(CastData castData)
    {
        Vector3 focus = castData.TargetPosition;
        if (_casteablePawn.PawnTargetType == PawnTargetEnum.Direction)
        {
            // With an initial position of (0,0,0) and a target of (3,5,4), the flattened direction
            // is (0.6,0,0.8), and that is also the focus.
            focus = GetPawnInitialPosition(castData) + GetPawnDirection(castData).normalized;
        }

        return focus;
    }
}
