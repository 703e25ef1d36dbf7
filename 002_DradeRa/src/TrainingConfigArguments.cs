/*
 * Holds default argument dictionaries for each training, keyed by TrainingKey and built once in
 * the static constructor, and fills random choices into a configuration. Keys are the string
 * constants below; values are enum values, strings, ints or null. A lane of Lane.MaxLanes or a
 * team of MapSide.None marks a choice still to be made, and BuildRandomConfigurations replaces
 * such a value with a random member. Trainings with no entry get an empty dictionary from
 * GetDefaultArguments.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TrainingConfigArguments
{
    /// <summary>
    /// Filled only by the static constructor; each TrainingKey may appear once, since
    /// Dictionary.Add throws on a duplicate and the type would then fail to initialize.
    /// </summary>
    private static readonly Dictionary<TrainingKey, Dictionary<string, object>> _trainingDefaultArguments;
    public const string ANGULAR_SPEED = "ANGULAR_SPEED";
    public const string LANE = "LANE";
    public const string MINIMAP_POSITION = "MINIMAP.POSITION";
    public const string TEAM = "TEAM";
    public const string ZONE = "ZONE";
    public const string FLASH = "FLASH";
    public const string KEY_RAIN_KEYS_CONFIG = "KEY_RAIN_KEYS_CONFIG";
    public const string ENEMY_SELECTION = "ENEMY_SELECTION";

    /// <summary>
    /// Returns the stored dictionary itself, not a copy, so a caller that edits it changes the
    /// defaults for every later call with that key; unknown keys get a new empty dictionary
    /// instead.
    /// </summary>
    public static Dictionary<string, object> GetDefaultArguments(TrainingKey trainingKey)
    {
        if (!_trainingDefaultArguments.ContainsKey(trainingKey))
        {
            return new Dictionary<string, object>();
        }

        return _trainingDefaultArguments[trainingKey];
    }

    /// <summary>
    /// Acts only on keys already present in configs, so a configuration without LANE or TEAM is
    /// left untouched.
    /// </summary>
    public static void BuildRandomConfigurations(Dictionary<string, object> configs)
    {
        if (configs.ContainsKey(LANE))
        {
            // Passes Lane.MaxLanes as the fallback and treats that result as no lane chosen.
            var lane = FSConverter.ToEnum<Lane>(LANE, configs, Lane.MaxLanes, true);
            if (lane == Lane.MaxLanes)
            {
                // The int overload of Random.Range excludes the maximum, so with an upper bound of
                // 3 the pick is 0, 1 or 2 and MaxLanes itself is never drawn; the value is stored
                // as the enum name string, not the enum.
                configs[LANE] = ((Lane)Random.Range(0, (int)Lane.MaxLanes)).ToString();
            }
        }

        if (configs.ContainsKey(TEAM))
        {
            var team = FSConverter.ToEnum<MapSide>(TEAM, configs, MapSide.None, true);
            if (team == MapSide.None)
            {
                // Same scheme for TEAM: it draws below (int)MapSide.None and stores the name
                // string.
                configs[TEAM] = ((MapSide)Random.Range(0, (int)MapSide.None)).ToString();
            }
        }
    }
    /// <summary>
    /// C# runs this once, before the first use of the class, so GetDefaultArguments sees the full
    /// table.
    /// </summary>
    static TrainingConfigArguments()
    {
        _trainingDefaultArguments = new Dictionary<TrainingKey, Dictionary<string, object>>();
        // FLASH maps to SpellSlotID.SpellSlotF in every entry that sets it.
        _trainingDefaultArguments.Add(TrainingKey.CHAMPION_COUNTER, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.TURRET_SURVIVAL_CASTLE, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.TURRET_SURVIVAL_THIRD_TOWER, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        // Lane.MaxLanes and MapSide.None here are the unset markers that BuildRandomConfigurations
        // turns into a random lane and team.
        _trainingDefaultArguments.Add(TrainingKey.MELEE_MINION_TO_LEFT_BUILDING, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.MELEE_MINION_TO_RIGHT_BUILDING, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        // The only entry that uses MINIMAP_POSITION; BuildRandomConfigurations leaves it alone.
        _trainingDefaultArguments.Add(TrainingKey.BELVETIX_ENTRENAMIENTO_RADAR, new Dictionary<string, object>
         {
             { MINIMAP_POSITION, Minimap.RIGHT }
         });
        _trainingDefaultArguments.Add(TrainingKey.ULTISURVIVOR, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.CHAMPION_SELECTION, new Dictionary<string, object>
         {
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        // Sets LANE, TEAM and FLASH together: lane and team get randomized, while the flash slot
        // stays fixed.
        _trainingDefaultArguments.Add(TrainingKey.BOT_PLAY, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.TURRET_SURVIVAL_FIRST_TOWER, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.VIP_BASE, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.BIG_DRAGON_SURVIVAL, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.RANGED_MINION_TO_BIG_BARON, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.RANGED_MINION_TO_SMALL_BARON, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        // Only TEAM is set, so just the side gets randomized and no LANE key is added.
        _trainingDefaultArguments.Add(TrainingKey.MELEE_MINION_TO_SMALL_BARON, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.MELEE_MINION_TO_SMALL_DRAGON, new Dictionary<string, object>
         {
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.RANGED_MINION_TO_SMALL_DRAGON, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.RANGED_MINION_TO_BIG_DRAGON, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None },
             { FLASH, SpellSlotID.SpellSlotF }
         });
        // The key is present with a null value, so ContainsKey reports it even though it carries
        // nothing.
        _trainingDefaultArguments.Add(TrainingKey.TEST_TRAINING_TEMPLATE, new Dictionary<string, object>
         {
             { KEY_RAIN_KEYS_CONFIG, null }
         });
        _trainingDefaultArguments.Add(TrainingKey.SMALL_DRAGON_SURVIVAL, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        // TEAM holds the plain int 2 here rather than a MapSide value.
        _trainingDefaultArguments.Add(TrainingKey.SUMMONER_SELECTION, new Dictionary<string, object>
         {
             { TEAM, 2 }
         });
        _trainingDefaultArguments.Add(TrainingKey.PINGS, new Dictionary<string, object>
            {
                { TEAM, MapSide.None }
            });
        _trainingDefaultArguments.Add(TrainingKey.PASSAGEWAY_MELEE_MINION_CENTER, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.PASSAGEWAY_MELEE_MINION_NORTH, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        _trainingDefaultArguments.Add(TrainingKey.PASSAGEWAY_WOLF_MONSTER_CENTER, new Dictionary<string, object>
         {
             { FLASH, SpellSlotID.SpellSlotF }
         });
        _trainingDefaultArguments.Add(TrainingKey.CONFIGURABLE_RANGE_ENEMY, new Dictionary<string, object>
         {
             { TEAM, MapSide.None }
         });
        // Another int TEAM value, as in SUMMONER_SELECTION.
        _trainingDefaultArguments.Add(TrainingKey.PASSAGEWAY_RANGED_MINION_CENTER, new Dictionary<string, object>
         {
             { TEAM, 2 }
         });
        // LANE carries the unset marker and gets randomized; ENEMY_SELECTION is a fixed string
        // that BuildRandomConfigurations never touches.
        _trainingDefaultArguments.Add(TrainingKey.CONFIGURABLE_MELEE_ENEMY, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { ENEMY_SELECTION, "Caitlyn" }
         });
        // The lane drills read LANE and TEAM (their configuration tiles and the random picker set both).
        _trainingDefaultArguments.Add(TrainingKey.LH, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        // Same unset LANE and TEAM markers as LH, so both are randomized before use.
        _trainingDefaultArguments.Add(TrainingKey.TH, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { TEAM, MapSide.None }
         });
        // The laning drill reads its lane and its enemy pick (the AI list's default, Caitlyn).
        _trainingDefaultArguments.Add(TrainingKey.LAINING_MICROGAME, new Dictionary<string, object>
         {
             { LANE, Lane.MaxLanes },
             { ENEMY_SELECTION, "Caitlyn" }
         });
        // The combined lane drills pick their lane's spawners and tower by LANE and TEAM; AUTO_SPACING its side of the lane.
        foreach (TrainingKey key in new[] { TrainingKey.DODGE_LAST_HIT, TrainingKey.DODGE_TOWER_HIT, TrainingKey.AIM_LAST_HIT,
                     TrainingKey.AIM_TOWER_HIT, TrainingKey.AIM_DODGE_LASTHIT, TrainingKey.AIM_DODGE_TOWERHIT, TrainingKey.AUTO_SPACING })
            _trainingDefaultArguments.Add(key, new Dictionary<string, object> { { LANE, Lane.Mid }, { TEAM, MapSide.Red } });
        // OFFENSIVE_KITING_MICROGAME places its enemy and the enemy's tower on the top lane by TEAM (a random side).
        _trainingDefaultArguments.Add(TrainingKey.OFFENSIVE_KITING_MICROGAME, new Dictionary<string, object> { { TEAM, MapSide.None } });
    }

}
