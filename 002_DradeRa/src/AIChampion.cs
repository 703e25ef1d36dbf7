/*
 * Serializable record pairing a champion name with a flag set of abilities it may use, defaulting
 * to all four.
 */
using UnityEngine;

[System.Serializable]
public class AIChampion
{
    public string championName;

    [Tooltip("Select which abilities this champion can use. Use Ctrl+Click to select multiple.")]
    public AbilityType EnabledAbilities = AbilityType.AbilityQ | AbilityType.AbilityW | AbilityType.AbilityE | AbilityType.AbilityR;
}
