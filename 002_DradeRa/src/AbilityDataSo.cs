/*
 * Asset giving an ability its type, mana cost and microgame cooldown; its casteable name is the
 * abilityType member's name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilityData", menuName = "ScriptableObjects/Abilities/AbilityData", order = 1)]
public class AbilityDataSO : CasteableData
{
    public AbilityType abilityType;
    public int manaCost;
    public float cooldownAimMicrogame;

    public override string GetCasteableName()
    {
        return abilityType.ToString();
    }
}
