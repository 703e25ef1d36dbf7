/*
 * Abstract base for the objects that place a casteable pawn and its indication. Initialize and
 * SetCasteablePawnSO must be called before anything else, because every other member reads the
 * caster and the pawn asset they store. Subclasses decide the initial position, the direction and
 * the destination. The base turns those into a spawn point and a facing, and configures a spawned
 * indication through its shape fitter and ICastIndication.
 */
using UnityEngine;

/// <summary>
/// Base spawner for a ICasteablePawn: creates the pawn itself and its indication, defining
/// direction, position and rotation — shared by every casteable type.
/// </summary>
public abstract class CasteablePawnSpawner : MonoBehaviour, ICasteablePawnSpawner
{
    protected CasteablePawnSO _casteablePawn;
    protected SpellCasterManager _spellCaster;
    public abstract ICasteablePawn SpawnPawn(CastData castData);
    public abstract void SpawnIndication(CastData castData, Transform parent, float skillshotRange = 0f);
    public abstract Vector3 GetPawnInitialPosition(CastData castData);
    public abstract Vector3 GetPawnDirection(CastData castData);
    public abstract Vector3 CheckDestination(CastData castData);

    public void Initialize(SpellCasterManager spellCaster)
    {
        _spellCaster = spellCaster;
    }

    public void SetCasteablePawnSO(CasteablePawnSO casteablePawn)
    {
        _casteablePawn = casteablePawn;
    }

    public CasteablePawnSO GetCasteablePawnSO()
    {
        return _casteablePawn;
    }

    /// <summary>
    /// The pawn's spawn point: either offset from the caster's current transform (AfterCastTime)
    /// or offset from where the cast started, facing the pawn's direction (BeforeCastTime).
    /// </summary>
    public Vector3 GetPawnSpawnPoint(CastData castData)
    {
        Vector3 spawnPoint = default;

        // Any spawn position type other than the two handled here leaves the spawn point at the
        // zero vector.
        switch (_casteablePawn.PawnSpawnPositionType)
        {
            case PawnSpawnPositionEnum.AfterCastTime:
                spawnPoint = _spellCaster.transform.TransformPoint(_casteablePawn.SpawnOffset);
                break;
            case PawnSpawnPositionEnum.BeforeCastTime:
            {
                // How far the caster has moved since the cast began; subtracting it anchors the
                // spawn point to the start position. Example: the caster moved from (0,0,0) to
                // (2,0,0), and the offset is (0,0,1) facing +z. TransformPoint gives (2,0,1), and
                // (2,0,1) − (2,0,0) = (0,0,1).
                Vector3 offsetFromCastStart = _spellCaster.transform.position - castData.InitialCastingPosition;
                Quaternion originalRotation = _spellCaster.transform.rotation;
                // Turns the caster for a moment so that the spawn offset is applied along the
                // pawn's direction. The rotation saved just above is restored afterward, so the
                // caster's visible facing does not change.
                _spellCaster.transform.forward = GetPawnDirection(castData);
                spawnPoint = _spellCaster.transform.TransformPoint(_casteablePawn.SpawnOffset) - offsetFromCastStart;
                _spellCaster.transform.rotation = originalRotation;
                break;
            }
        }

        return spawnPoint;
    }

    protected void InitializeIndication(GameObject indication, CastData castData, float skillshotRange = 0)
    {
        // The shape may be null; fitting is then skipped, but the indication is still initialized
        // with the cast data.
        AOEPawnShape shape = AOEPawnShape.Resolve(_casteablePawn, skillshotRange);
        if (shape != null && indication.TryGetComponent(out ShapeVisualFitter visualFitter))
            visualFitter.Fit(shape);

        if (indication.TryGetComponent(out ICastIndication castIndication))
            castIndication.Initialize(castData);
    }

    public virtual void RotatePawnToDirection(Transform pawnTransform, CastData castData)
    {
        var spawnPoint = GetPawnSpawnPoint(castData);
        var direction = GetPawnDirection(castData);
        // Looks at a point one direction vector ahead of the spawn point, so the pawn faces along
        // that direction whatever its current position.
        pawnTransform.LookAt(spawnPoint + direction);
    }
}
