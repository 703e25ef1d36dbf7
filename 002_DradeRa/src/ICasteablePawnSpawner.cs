/*
 * Spawner for cast pawns. It is set up with a SpellCasterManager and holds a CasteablePawnSO. It
 * spawns pawns and indications and works out spawn points, initial positions, directions and
 * destinations from CastData.
 */
using UnityEngine;

public interface ICasteablePawnSpawner
{
    void Initialize(SpellCasterManager spellCaster);
    void SetCasteablePawnSO(CasteablePawnSO casteablePawn);
    CasteablePawnSO GetCasteablePawnSO();
    ICasteablePawn SpawnPawn(CastData castData);
    /// <summary>
    /// Callers that leave out skillshotRange pass 0.
    /// </summary>
    void SpawnIndication(CastData castData, Transform parent, float skillshotRange = 0f);
    Vector3 GetPawnInitialPosition(CastData castData);
    Vector3 GetPawnDirection(CastData castData);
    Vector3 CheckDestination(CastData castData);
    Vector3 GetPawnSpawnPoint(CastData castData);
}
