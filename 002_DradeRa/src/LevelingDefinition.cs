/*
 * Per-mode scoring and visibility settings stored in each TrainingModes entry;
 * TrainingDefinitionSO.Show and ShowMode read EnableMode.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class LevelingDefinition
{
    /// <summary>
    /// Data saved under the old "TotalLevels" field name still loads into Leveling.
    /// </summary>
    [Header("Score Settings")]
    [FormerlySerializedAs("TotalLevels")]
    public LevelingType Leveling;
    public ScoreRepresentation ScoreRepresentation;
    public ScoreUnits ScoreUnits;
    public string SurvivalResultKey;

    [Header("Spell Flags")]
    public SpellType SummonerSpellsFlags;
    public bool DescendingOrderByScore = true;
    public bool EnableMode = true;
}
