/*
 * Enum helpers for building localization keys from member names, listing the set flags of a
 * [Flags] value, flipping a MapSide, and converting between TrainingSkillV2 and
 * TrainingSkillFlags, either by matching member names or through an explicit switch.
 */
using System;
using System.Collections.Generic;

public static class EnumExtensions
{
    public static string ToLocalizationKey(this Enum value, string prefix)
    {
        // Uses the member name, so a combined [Flags] value yields its comma-separated names,
        // upper-cased, after the prefix.
        return prefix + value.ToString().ToUpper();
    }
    
    /// <summary>
    /// Enum to foreach with Flags<br/>
    /// Iterate through all set flags of the given value.<br/>
    /// </summary>
    public static IEnumerable<T> ListFlags<T>(this T value) where T : struct, Enum
    {
        // not a [Flags] enum: return the value itself
        if (!Attribute.IsDefined(typeof(T), typeof(FlagsAttribute))) { yield return value; yield break; }

        var values = (T[])Enum.GetValues(typeof(T));
        foreach (var flag in values)
        {
            // Zero members are skipped because HasFlag is always true for them; composite members
            // such as an all-bits value are also yielded when all their bits are set.
            if (flag.Equals(default(T))) continue;
            if (value.HasFlag(flag)) yield return flag;
        }
    }



    public static MapSide Opposite(this MapSide side)
    {
        // None and any undefined value map to None.
        return side switch
        {
            MapSide.None => MapSide.None,
            MapSide.Red => MapSide.Blue,
            MapSide.Blue => MapSide.Red,
            _ => MapSide.None
        };
    }

    public static List<TrainingSkillV2> ToSkillsEnums(this TrainingSkillFlags flags)
    {
        List<TrainingSkillV2> res = new();

        foreach (TrainingSkillV2 skill in Enum.GetValues(typeof(TrainingSkillV2)))
        {
            if (skill == TrainingSkillV2._MAX) continue;
            
            // Matching is by name: every TrainingSkillV2 member except _MAX needs a
            // TrainingSkillFlags member with the same name, or Enum.Parse throws.
            if (flags.HasFlag((TrainingSkillFlags)Enum.Parse(typeof(TrainingSkillFlags), skill.ToString())))
            {
                res.Add(skill);
            }
        }

        return res;
    }

    public static TrainingSkillFlags ToFlagsEnum(this List<TrainingSkillV2> skills)
    {
        TrainingSkillFlags flags = TrainingSkillFlags.None;

        foreach (TrainingSkillV2 skill in skills)
        {
            if (skill == TrainingSkillV2._MAX) continue;
            
            // Unlike ToSkillsEnums, names without a flag counterpart are skipped here without any
            // error.
            if (Enum.TryParse(skill.ToString(), out TrainingSkillFlags enumSkill))
            {
                flags |= enumSkill;
            }
        }

        return flags;
    }

    public static TrainingSkillFlags ToFlags(this TrainingSkillV2 trainingSkillV2)
    {
        TrainingSkillFlags trainingSkillFlags = TrainingSkillFlags.None;
        
        TrainingSkillFlags trainingSkillFlagParsed = trainingSkillV2 switch
        {
            TrainingSkillV2.Aim => TrainingSkillFlags.Aim,
            TrainingSkillV2.Dodge => TrainingSkillFlags.Dodge,
            TrainingSkillV2.Kiting => TrainingSkillFlags.Kiting,
            TrainingSkillV2.LastHit => TrainingSkillFlags.LastHit,
            TrainingSkillV2.Smite => TrainingSkillFlags.Smite,
            TrainingSkillV2.Spacing => TrainingSkillFlags.Spacing,
            TrainingSkillV2.Peeling => TrainingSkillFlags.Peeling,
            TrainingSkillV2._MAX => TrainingSkillFlags.All,
            _ => TrainingSkillFlags.None
        };

        // _MAX maps to All, and unlisted values map to None; a combined value of zero is logged as
        // an unmapped case before it is returned.
        int skillNumericValue = (int)trainingSkillFlags | (int)trainingSkillFlagParsed;
        
        if ((trainingSkillFlags | trainingSkillFlagParsed) == 0)
        {
            UnityEngine.Debug.LogError($">>>TrainingSkillToFlags: Couldn't cast TrainingSkillV2: {trainingSkillV2} to flag. Case not added!");
        }

        return (TrainingSkillFlags)skillNumericValue;
    }
}
