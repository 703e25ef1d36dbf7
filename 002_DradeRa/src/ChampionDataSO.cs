/*
 * Extends actor asset data with a passive prefab, an aim setting and four ability slots by
 * default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChampionData", menuName = "ScriptableObjects/Actors/ChampionData")]
public class ChampionDataSO : ActorDataSO
{
    public BasePassive PassivePrefab;
    public AbilityType AimAbilities;
    public AbilitySlot[] AbilitySlots = new AbilitySlot[4];
}
