/*
 * Static helpers for cubic easing and its inverse, relative-time text, Unix timestamp arithmetic,
 * experience levels, input validation, and deprecated conversions between normal and survival
 * TrainingKey values. The TrainingKey conversions work by adding or stripping a name suffix.
 * Relative time passes through three layers: GetRelativeTime builds English text of the form
 * amount and unit, GetRelativeTimeLocalized splits it and translates the unit, and
 * GetRelativeTimeWithTimeAdverbs adds the past or future wording. Helpers that read
 * LocalizationManager.instance without a null check need it to be set before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public static class EasingUtil
{
    /// <summary>
    /// Scale between the two units converted by EspaceUniToLol and EspaceLolToUni; for example 2
    /// multiplied by it is 128.8, which rounds to 129.
    /// </summary>
    const float ESPACE_FACTOR = 64.4f;
    /// <summary>
    /// Accepts a local part of word characters, dots, underscores, percent, plus and hyphen, then a
    /// domain of letters, digits, dots and hyphens that ends in a dot and at least two letters; in
    /// .NET, \w also matches non-ASCII letters.
    /// </summary>
    const string MATCH_EMAIL_PATTERN = @"^[\w._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";
    /// <summary>
    /// Lookaheads reject a leading space, a trailing space and any run of two spaces; the body
    /// allows 3 to 16 ASCII letters, digits and spaces, and \z anchors to the true end, so a
    /// trailing newline fails.
    /// </summary>
    const string MATCH_USERNAME_PATTERN = @"^(?! )(?!.* \z)(?!.* {2})[a-zA-Z0-9 ]{3,16}\z";
    
    /// <summary>
    /// GetColorByTrainingTask returns these colors; each channel is a 0–255 value divided by 255 to
    /// fit Unity's 0–1 range.
    /// </summary>
    static readonly Color warmUpTaskColor = new (160f/255f, 15f/255f, 15f/255f);
    static readonly Color microGameTaskColor = new(0, 176f/255f, 191f/255f);
    static readonly Color microGameProTaskColor = new(1, 169f/255f, 123f/255f);
    static readonly Color defaultTaskColor = new(45f/255f, 55f/255f, 1);

    /// <summary>
    /// Durations in seconds; MONTH is a flat 30 days (30 × 86400).
    /// </summary>
    public const int SECOND = 1;
    public const int MINUTE = 60;
    public const int HOUR = 3600;
    public const int DAY = 86400;
    public const int WEEK = 604800;
    public const int MONTH = 2592000;

    /// <summary>
    /// Name suffix that separates survival TrainingKey members from their normal counterparts, such
    /// as Maximize and Maximize_SURVIVAL.
    /// </summary>
    const string SURVIVAL_KEYWORD = "_SURVIVAL";

    #region Ease functions
    // Ease In-Out with acceleration
    // http://cubic-bezier.com/#.62,0,.38,1
    public static float CubicEasing(float x)
    {
        // Piecewise cubic: 4x³ accelerates up to 0.5, and the mirrored 1 − (2 − 2x)³/2 decelerates
        // after it, so the curve passes through 0.5 at the midpoint; x = 0.25 gives 0.0625 and x =
        // 0.75 gives 0.9375.
        return x < 0.5f ? 4 * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 3)/2;
    }
    #endregion

    #region EaseInverse functions
    // Ease In-Out with acceleration
    // http://cubic-bezier.com/#.62,0,.38,1
    public static float CubicEasingInverse(float y)
    {
        // Solves each CubicEasing branch for x: y = 4x³ gives x = ∛(y/4), and the upper branch
        // gives x = (2 − ∛(2(1 − y)))/2; y = 0.0625 returns 0.25 and y = 0.9375 returns 0.75,
        // which matches the forward examples.
        return y < 0.5f ? Mathf.Pow(y * 0.25f, 1.0f/3.0f) : 0.5f * (2 - Mathf.Pow((1-y) * 2, 1.0f/3.0f));
    }
    #endregion

    /// <summary>
    /// Sets this object's layer, then recurses into each child transform, so everything beneath it
    /// in the hierarchy ends up on the same layer.
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int layer) {
        go.layer = layer;
        foreach (Transform t in go.transform)
            SetLayerRecursively(t.gameObject, layer);
    }
    
    public static string RandomCode(int length)
    {
        // The set holds 62 characters, so each position is drawn uniformly from digits and both
        // letter cases.
        const string chars = "1234567890AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz";
        var charsLength = chars.Length;
        
        string codeRes = "";
        // A length of zero or less skips the loop and returns an empty string.
        for (int i = 0; i < length; i++)
        {
            // Random is UnityEngine.Random through the alias above, and its integer Range excludes
            // the maximum, so the index stays within 0..61.
            codeRes += chars[Random.Range(0, charsLength)].ToString();
        }

        return codeRes;
    }
    
    public static int EspaceUniToLol(float value)
    {
        // Rounds to the nearest integer, so a round trip is not exact: 1 becomes 64, and 64 / 64.4
        // ≈ 0.994.
        return Mathf.RoundToInt(value * ESPACE_FACTOR);
    }
    public static float EspaceLolToUni(float value)
    {
        // Divides without rounding, so this direction keeps fractions.
        return value / ESPACE_FACTOR;
    }
    
    public static Color GetColorByTrainingTask(TrainingTaskV2 trainingTaskV2)
    {
        // Both _MAX and any value outside the named members fall back to defaultTaskColor.
        Color colorRes = trainingTaskV2 switch
        {
            TrainingTaskV2.Warmup => warmUpTaskColor,
            TrainingTaskV2.Microgame => microGameTaskColor,
            TrainingTaskV2.MicrogamePro => microGameProTaskColor,
            TrainingTaskV2._MAX => defaultTaskColor,
            _ => defaultTaskColor,
        };

        return colorRes;
    }

    /// <summary>
    /// Gets the amount of bits it has at 1 value
    /// </summary>
    /// <param name="number"></param>
    /// <returns>Number of bits set to 1</returns>
    public static int GetBitCount(int number)
    {
        // A BitArray built from a one-element int array holds that int's 32 bits, and counting the
        // true entries gives the set-bit count: 5 (binary 101) gives 2, and -1 gives 32 because
        // every bit is set.
        return new BitArray(new[] { number }).OfType<bool>().Count(x => x);
    }

    /// <summary>
    /// Keys are lowercase unit words in singular and plural form; the lookup is case-sensitive, so
    /// GetTimeFrameLocalized lowercases its input before searching.
    /// </summary>
    private static readonly Dictionary<string, string> TimeFrameToLocalizedKey = new()
    {
        { "second", "COMMON.SECOND" },
        { "seconds", "COMMON.SECONDS" },
        { "minute", "COMMON.MINUTE" },
        { "minutes", "COMMON.MINUTES" },
        { "hour", "COMMON.HOUR" },
        { "hours", "COMMON.HOURS" },
        { "day", "COMMON.DAY" },
        { "days", "COMMON.DAYS" },
        { "week", "COMMON.WEEK" },
        { "weeks", "COMMON.WEEKS" },
        { "month", "COMMON.MONTH" },
        { "months", "COMMON.MONTHS" },
        { "year", "COMMON.YEAR" },
        { "years", "COMMON.YEARS" },
    };

    public static string GetTimeFrameLocalized(string timeFrame)
    {
        // Lowercasing lets callers pass capitalized words such as Days, which GetRelativeTime
        // produces; timeFrame must not be null.
        timeFrame = timeFrame.ToLower();
        
        if (!TimeFrameToLocalizedKey.TryGetValue(timeFrame, out string localizationKey))
        {
            // An unknown unit yields an empty string instead of an error.
            return "";
        }

        return LocalizationManager.instance.GetLocalizedValue(localizationKey);
    }
    
    /// <summary>
    /// Check Dictionary values (TimeFrameToLocalizedKey) for correct values
    /// </summary>
    /// <param name="timeFramePlural"></param>
    /// <param name="amount"></param>
    /// <returns></returns>
    public static string GetTimeFrameLocalizedPluralized(string timeFramePlural, int amount)
    {
        
        // The check only warns; processing continues with the word as given.
        if (!timeFramePlural.EndsWith("s"))
        {
            Debug.LogWarning("Careful, timeframe seems not plural: " + timeFramePlural);    
        }
        
        string timeFrameToLocalized = timeFramePlural;

        // strip the last 's'
        if (amount == 1)
        {
            // Only an amount of exactly 1 selects the singular, so ('Days', 1) becomes 'Day',
            // while 0 and negative amounts keep 'Days'.
            timeFrameToLocalized = timeFramePlural.Remove(timeFramePlural.Length - 1);    
        }
        
        return GetTimeFrameLocalized(timeFrameToLocalized);
    }
    
    public static string GetRelativeTime(TimeSpan timeSpan, bool absolute = true)
    {
        // sec is non-negative and drives every threshold below, so the chosen unit depends only on
        // magnitude.
        double sec = Math.Abs(timeSpan.TotalSeconds);
        // When absolute is false, the Days, Hours, Minutes and Seconds components keep their sign,
        // so a span of minus three days prints -3 Days.
        if (absolute) timeSpan = new TimeSpan(Math.Abs(timeSpan.Ticks)); // TotalSeconds can be modified
        // The first test already covers the larger thresholds, so this branch is taken whenever
        // sec is at least one day.
        if (sec >= 86400 || sec >= 2.592e+6 || sec >= 3.1104e+7)
        {    // Days      // 30 Days           // 360 Days
            // From one day up to just under two days, the text is fixed at 1 Day.
            if (sec < 172800) return "1 Day";
            // Below 30 days the Days component is printed, so 12.5 days gives 12 Days.
            if (sec < 2.592e+6) return timeSpan.Days + " Days";
                                                
            if (sec < 3.1104e+7) // < 360 Days
            {
                // Months are whole 30-day blocks, floored: 45 days gives 1 Month, and 100 days
                // gives 3 Months.
                var months = Convert.ToInt32(Math.Floor((double)timeSpan.Days / 30));
                return months <= 1 ? "1 Month" : months + " Months";
            }
            // >= 360 Days
            var years = Convert.ToInt32(Math.Floor((double)timeSpan.Days / 365));
            // Years are whole 365-day blocks, so 360 to 364 days floor to 0 and still print 1
            // Year, while 800 days gives 2 Years.
            return years <= 1 ? "1 Year" : years + " Years";
        }
        // Hours start at 59 minutes; below 90 minutes the text is 1 Hour, otherwise the Hours
        // component is used, so 2 h 30 min gives 2 Hours.
        if (sec >= 3540) return sec < 5400 ? "1 Hour" : timeSpan.Hours + " Hours";
        // Minutes follow the same pattern: 60 to 119 seconds give 1 Minute, and 5 min 40 s gives 5
        // Minutes.
        if (sec >= 60) return sec < 120 ? "1 Minute" : timeSpan.Minutes + " Minutes";
        
        // Anything under a minute prints its Seconds component, so a zero span gives 0 Seconds.
        // Every return here has the shape amount, space, unit, and GetRelativeTimeLocalized
        // depends on that shape.
        return timeSpan.Seconds == 1 ? "1 Second" : timeSpan.Seconds + " Seconds";
    }
    
    public static string GetRelativeTimeLocalized(TimeSpan timeSpan, bool absolute = true)
    {
        // The English text is split on the space: the first part is kept as the number and the
        // second is looked up as a unit word, so 3 Days becomes 3 followed by the localized form
        // of days.
        string relativeTime = GetRelativeTime(timeSpan, absolute);
        
        string[] stringSplit = relativeTime.Split(" ");
        // Text without a space is logged and produces an empty string.
        if (stringSplit.Length <= 1)
        {
            Debug.LogError(">>>Couldn't split relative time properly.");
            return "";
        }
        
        string amount = stringSplit[0];
        // An unknown unit gives an empty string here, which leaves just the number and a trailing
        // space.
        string timeFrame = GetTimeFrameLocalized(stringSplit[1]);

        string relativeTimeLocalized = amount + " " + timeFrame;
        
        return relativeTimeLocalized;
    }

    public static string GetRelativeTimeWithTimeAdverbs(TimeSpan timeSpan)
    {
        // Zero and negative spans count as past. GetRelativeTimeLocalized runs with absolute set
        // to true, so the amount is positive either way, and minus three days reads as 3 days ago.
        if (timeSpan.TotalSeconds <= 0)
        {
            // Only the es suffix gets the Spanish phrasing with the adverb first; every other
            // language gets the English wording.
            if (LocalizationManager.instance.GetCurrentLanguageLocalizationSufix() == "es")
                return "Hace " + GetRelativeTimeLocalized(timeSpan);
            
            return GetRelativeTimeLocalized(timeSpan) + " ago";
        }
        
        if (LocalizationManager.instance.GetCurrentLanguageLocalizationSufix() == "es")
            return "Dentro de " + GetRelativeTimeLocalized(timeSpan);
            
        return "In " + GetRelativeTimeLocalized(timeSpan);
    }
    
    public static long GetTimestampFromMonthsForward(int monthsToAdd)
    {
        // DateTime.Now has local kind, so DateTimeOffset applies the local offset and the Unix
        // seconds describe the right instant. AddMonths keeps the day but clamps it to the length
        // of the target month, and negative input moves back in time.
        return new DateTimeOffset(DateTime.Now.AddMonths(monthsToAdd)).ToUnixTimeSeconds();
    }

    public static long GetTimestampFromDaysForward(int daysToAdd)
    {
        // Uses the same local-to-Unix conversion, shifting by days; negative input gives a past
        // timestamp.
        return new DateTimeOffset(DateTime.Now.AddDays(daysToAdd)).ToUnixTimeSeconds();
    }

    public static long GetTimestampFromSecondsForward(int secondsForward)
    {
        // Uses the same conversion, shifting by seconds; ToUnixTimeSeconds drops any sub-second
        // part.
        return new DateTimeOffset(DateTime.Now.AddSeconds(secondsForward)).ToUnixTimeSeconds();
    }

    /// <summary>
    /// Returns DateTime with the date ToEndOfDay
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static DateTime SetTimeToEndOfDay(DateTime dateTime)
    {
        // Keeps the date and sets the time to 23:59:00, so seconds and milliseconds are zero; the
        // result has Unspecified kind whatever the input's kind was.
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 0);
    }

    public static long SetTimestampToEndOfDay(long timestamp)
    {
        // The local clock time is taken, and the new DateTimeOffset reads the result as local
        // time, so end of day means 23:59 of the local date.
        DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
        // A timestamp in the last minute of the local day, such as 23:59:30, comes back 30 seconds
        // earlier.
        dateTimeOffset = new DateTimeOffset(SetTimeToEndOfDay(dateTimeOffset.LocalDateTime));
        return dateTimeOffset.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Assuming months, it calculates how many months we are in advance from the current date.
    /// </summary>
    /// <param name="futureTimestamp"></param>
    /// <returns></returns>
    public static int GetRemainingMonthsFromFutureTimestamp(long futureTimestamp)
    {
        // Now is read once, so the past check and the month difference use the same instant.
        long nowTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds();

        // A timestamp equal to now also counts as past; the -1 return marks this case for callers.
        if (futureTimestamp <= nowTimestamp)
        {
            Debug.LogError(string.Format(">>>That timestamp is from the past {0}. Now: {1}", futureTimestamp, nowTimestamp));
            return -1;
        }

        DateTime dateTimeNow = DateTimeOffset.FromUnixTimeSeconds(nowTimestamp).UtcDateTime;
        DateTime dateTimeFuture = DateTimeOffset.FromUnixTimeSeconds(futureTimestamp).UtcDateTime;
        // Counts calendar-month boundaries in UTC and ignores days: now in month 3 of one year and
        // the future in month 2 of the next gives 12 + 2 − 3 = 11, a timestamp later in the same
        // month gives 0, and one day ahead across a month boundary gives 1.
        return (dateTimeFuture.Year - dateTimeNow.Year) * 12 + dateTimeFuture.Month - dateTimeNow.Month;
    }

    public static bool CompareFloats(float x, float y, float precision = 0.001f)
    {
        // The comparison is strictly less than, so a difference exactly equal to precision counts
        // as unequal.
        return Mathf.Abs(x - y) < precision;
    }

    /// <summary>
    /// Value x 100 / maxType
    /// </summary>
    public static int GetPercentage(this int value, int maxValue)
    {
        // The zero guards avoid division by zero, and a zero value also returns 0 early.
        if (value == 0 || maxValue == 0)
        {
            return 0;
        }

        // Integer division truncates toward zero, so 1 of 3 gives 33. value * 100 is computed in
        // int, so a value above 21,474,836 overflows before the division.
        return value * 100 / maxValue;
    } 
    
    /// <summary>
    /// Value x 100 / maxType
    /// </summary>
    public static int GetPercentage(double value, double maxValue)
    {
        if (value == 0 || maxValue == 0)
        {
            return 0;
        }

        // The cast truncates toward zero: 2.5 of 3 is 83.33… and returns 83.
        return (int)(value * 100 / maxValue);
    } 

    public static Vector3 NormalizeVectorHeight(Vector3 vectorToNormalize, Vector3 heightTarget)
    {
        // Replaces only y, which moves the point to the target's height while keeping its
        // horizontal position.
        return new Vector3(vectorToNormalize.x, heightTarget.y, vectorToNormalize.z);
    }
    
    public static Vector3 NormalizeVectorHeight(Vector3 vectorToNormalize, Transform transformTarget)
    {
        // Works the same way, taking the height from the transform's world position.
        return new Vector3(vectorToNormalize.x, transformTarget.position.y, vectorToNormalize.z);
    }
    
    /// <summary>
    /// Use already existing TrainingKey if possible: 
    /// Maximize_SURVIVAL ==> Maximize
    /// Maximize if not possible.
    /// </summary>
    /// <param name="originalTrainingKey"></param>
    /// <returns></returns>
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static TrainingKey GetSurvivalKeyFromTrainingKey(TrainingKey originalTrainingKey)
    {
        // Works only on enum member names: the survival variant must be a member named exactly
        // like the original plus _SURVIVAL.
        string trainingKeyString = originalTrainingKey.ToString();
        
        // Keys that already carry the suffix are returned unchanged, which avoids a doubled
        // suffix.
        if (trainingKeyString.Contains(SURVIVAL_KEYWORD))
        {
            Debug.Log($"{originalTrainingKey} already is Survival");
            return originalTrainingKey;
        }

        trainingKeyString += SURVIVAL_KEYWORD;
        
        // This Enum.TryParse overload is case-sensitive. A missing variant is logged as an error
        // and the original key is returned.
        if (Enum.TryParse(trainingKeyString, out TrainingKey survivalTrainingKey))
        {
            return survivalTrainingKey;
        }

        Debug.LogError(string.Format("TrainingKey: {0} could not be cast to Survival Mode", originalTrainingKey));
        return originalTrainingKey;
    }
    
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static TrainingKey GetTrainingKeyFromSurvival(TrainingKey originalSurvivalKey)
    {
        string survivalTrainingKeyString = originalSurvivalKey.ToString();

        if (!survivalTrainingKeyString.Contains(SURVIVAL_KEYWORD))
        {
            Debug.LogError($"{originalSurvivalKey} does not contain {SURVIVAL_KEYWORD}.");
            return originalSurvivalKey;
        }

        // Replace removes every occurrence of the suffix, not just a trailing one;
        // Maximize_SURVIVAL becomes Maximize.
        survivalTrainingKeyString = survivalTrainingKeyString.Replace(SURVIVAL_KEYWORD, "");
        
        // On failure the input is logged and returned unchanged, so the caller still gets a
        // defined key.
        if (Enum.TryParse(survivalTrainingKeyString, out TrainingKey trainingKey))
        {
            return trainingKey;
        }

        Debug.LogError(string.Format("TrainingKey: {0} could not be cast to Normal Mode", originalSurvivalKey));
        return originalSurvivalKey;
    }

    /// <summary>
    /// Given a training key, if in Survival mode, it returns the NORMAL mode equivalent. If in Normal Mode, it returns itself.
    /// </summary>
    /// <param name="keyToGetNameOf"></param>
    /// <returns></returns>
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static TrainingKey GetBaseTrainingKey(this TrainingKey keyToGetNameOf)
    {
        TrainingKey trainingKeyName = keyToGetNameOf; // default

        // Convert Survival to Normal if necessary
        if (IsSurvival(keyToGetNameOf))
        {
            // The IsSurvival check keeps normal keys away from GetTrainingKeyFromSurvival, which
            // would log an error for them.
            trainingKeyName = EasingUtil.GetTrainingKeyFromSurvival(keyToGetNameOf);
        }

        return trainingKeyName;
    }
    
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static string GetBaseTrainingName(TrainingKey keyToGetNameOf)
    {
        TrainingKey trainingKeyName = keyToGetNameOf; // default
        
        // Convert Survival to Normal if necessary
        if (IsSurvival(keyToGetNameOf))
        {
            trainingKeyName = EasingUtil.GetTrainingKeyFromSurvival(keyToGetNameOf);
        }
        
        // Builds the key from the upper-cased base name: Maximize_SURVIVAL becomes Maximize, then
        // COMMON.TRAINING_MAXIMIZE.
        return LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + trainingKeyName.ToString().ToUpper());
    }

    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static string GetTrainingTaskName(TrainingTaskV2 trainingTaskV2)
    {
        // Only the three named tasks are localized; _MAX returns the fixed text Test and any other
        // value returns Unknown Task.
        string taskName = trainingTaskV2 switch
        {
            TrainingTaskV2.Warmup => LocalizationManager.instance.GetLocalizedValue("COMMON.TASK_WARMUP"),
            TrainingTaskV2.Microgame => LocalizationManager.instance.GetLocalizedValue("COMMON.TASK_MICROGAME"),
            TrainingTaskV2.MicrogamePro => LocalizationManager.instance.GetLocalizedValue("COMMON.TASK_MICROGAME_PRO"),
            TrainingTaskV2._MAX => "Test",
            _ => "Unknown Task"
        };

        return taskName;
    }
    
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static bool HasSurvival(TrainingKey trainingKey)
    {
        // A key that is already survival returns true with a warning; otherwise the result tells
        // whether a member named after the key plus _SURVIVAL exists.
        if (trainingKey.ToString().Contains(SURVIVAL_KEYWORD))
        {
            Debug.LogWarning($"{trainingKey} already is survival");
            return true;
        }
        
        return Enum.TryParse($"{trainingKey}{SURVIVAL_KEYWORD}", out TrainingKey survivalTrainingKey);
    }

    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static bool HasNormalMode(TrainingKey trainingKey)
    {
        // Mirror of HasSurvival: normal keys return true with a warning, and survival keys return
        // whether stripping the suffix names an existing member.
        if (!trainingKey.ToString().Contains(SURVIVAL_KEYWORD))
        {
            Debug.LogWarning($"{trainingKey} is already Normal Mode");
            return true;
        }

        string trainingKeyNormalStringName = trainingKey.ToString().Replace(SURVIVAL_KEYWORD, "");
        return Enum.TryParse(trainingKeyNormalStringName, out TrainingKey survivalTrainingKey);
    }
    
    /// <summary>
    /// WHATCH OUT: this just verifies the string contains Survival or not, but does not verify it's a supported TrainingKey for survival
    /// </summary>
    /// <param name="trainingKey"></param>
    /// <returns></returns>
    [Obsolete("Use TrainingDefinitionSO.GetKeyFromMode instead")]
    public static bool IsSurvival(this TrainingKey trainingKey)
    {
        return trainingKey.ToString().Contains(SURVIVAL_KEYWORD);
    }

    public static TaskModes GetTaskMode(this TrainingKey trainingKey)
    {
        // The mode depends only on the suffix check in IsSurvival.
        return IsSurvival(trainingKey) ? TaskModes.SURVIVAL : TaskModes.TRAINING;
    }

    public static bool IsTaskMOBA(TrainingTaskV2 trainingTask)
    {
        // Only Microgame and MicrogamePro count; Warmup and _MAX do not.
        return trainingTask is TrainingTaskV2.Microgame or TrainingTaskV2.MicrogamePro;
    }

    public static string GetTaskModeName(TrainingKey trainingKey)
    {
        // The enum member name becomes the key suffix; if LocalizationManager.instance is null,
        // the result is null rather than an exception.
        return LocalizationManager.instance?.GetLocalizedValue("COMMON." + GetTaskMode(trainingKey)); // TRAINING/SURVIVAL
    }
    
    public static string GetTrainingStartActionKey(TrainingKey trainingKey)
    {
        string actionKey = "";

        // TrainingTitle is built from the key and supplies both the task and the key whose mode is
        // checked below.
        TrainingTitle trainingTitle = new(trainingKey);

        // A _MAX task maps to the generic start action whatever its mode is.
        if (trainingTitle.trainingTaskV2 == TrainingTaskV2._MAX)
        {
            actionKey = "COMMON.START";
        }
        else
        {
            switch (EasingUtil.GetTaskMode(trainingTitle.trainingKey))
            {
                case TaskModes.TRAINING:
                    actionKey = "COMMON.TRAIN";
                    break;
                case TaskModes.SURVIVAL:
                    actionKey = "COMMON.SURVIVE";
                    break;
                // Any TaskModes value other than the two above is logged and falls back to the
                // start action.
                default:
                    Debug.LogError(">>>GetTrainingStartActionKey: Couldn't find correct action key");
                    actionKey = "COMMON.START";
                    break;
            }    
        }

        return actionKey;
    }
    

    public static int CurrentLevel(int xp)
    {
        int currentLevel = 0; //xp=0 // all players are in level 0 even if they don't have 0exp
        
        // Zero is handled separately because 0 % 5000 is 0, which would otherwise give level -1.
        if (xp != 0)
        {
            if(xp % 5000 == 0) // 5.000(level 0), 10.000(level 1), 15.000(level 2), 20.000 (level 3), 25.000 (level 4), 30.000 (level 5
                currentLevel = (xp / 5000) - 1;
            else // 1 - 4999 (level 0), between each 5.000 * (level + 1). eg. 5.001< 10.000 (level 1)
                currentLevel = xp / 5000;
        }
        
        return currentLevel;
    }

    public static int XpOfCurrentLevel(int xp)
    {
        // Returns the xp at which the current level ends, counting that value as part of the
        // level: 7200 xp is level 1 and gives 10000, and 0 xp gives 5000.
        return (CurrentLevel(xp) + 1) * 5000;
    }

    /// <summary>
    /// Validates value as email
    /// </summary>
    public static bool IsValidEmail(string value)
    {
        // Null or empty input fails before the regex, since Regex.IsMatch throws on null.
        if (string.IsNullOrEmpty(value)) return false;

        return Regex.IsMatch(value, MATCH_EMAIL_PATTERN);
    }

    public static bool IsValidUsername(string username)
    {
        if (string.IsNullOrEmpty(username)) return false;

        return Regex.IsMatch(username, MATCH_USERNAME_PATTERN);
    }

    /// <summary>
    /// Validates value as date, optionally parsing as language format dd/MM/yyyy/ or MM/dd/yyyy
    /// </summary>
    /// <param name="value"></param>
    /// <param name="languageSufix"></param>
    /// <returns></returns>
    public static string ValidateDate(string value, string languageSufix = null)
    {
        // An empty result means invalid; a valid date comes back with two-digit day and month in
        // the language's order.
        string dateString = "";

        if (string.IsNullOrEmpty(languageSufix))
        {
            // An omitted suffix falls back to the current language, which requires
            // LocalizationManager.instance.
            languageSufix = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();
        }
        
        try
        {
            // A null value throws here and is caught below, giving an empty result.
            value = value.Trim();
            string[] parts = value.Split('/');
            // Text that does not split into exactly three parts leaves the result empty.
            if (parts.Length == 3)
            {
                int year, month, day;

                // es reads the day first; every other suffix reads the month first.
                if (languageSufix == "es")
                {
                    day = int.Parse(parts[0]);
                    month = int.Parse(parts[1]);
                    year = int.Parse(parts[2]);

                    // Only the day and month are zero-padded, and the year is written as parsed,
                    // so 5/3/1990 becomes 05/03/1990.
                    dateString = $"{day.ToString("00")}/{month.ToString("00")}/{year}";
                }
                else
                {
                    month = int.Parse(parts[0]);
                    day = int.Parse(parts[1]);
                    year = int.Parse(parts[2]);

                    dateString = $"{month.ToString("00")}/{day.ToString("00")}/{year}";
                }

                // The DateTime constructor throws for impossible dates such as 31 April or month
                // 13, and the catch turns that into an empty result.
                DateTime date = new DateTime(year, month, day);
                // Dates before 1900 or after the current moment are rejected, so a two-digit year
                // such as 99 is taken literally and fails the 1900 check.
                if (date < new DateTime(1900, 1, 1) || date > DateTime.Now)
                {
                    dateString = "";
                }
            }
        }
        catch (Exception)
        {
            // Parse and construction errors all end here.
            dateString = "";
        }

        return dateString;
    }
    
    /// <summary>
    /// Checks if password is strong based on: 
    /// 8 characters long
    /// 1 uppercase character
    /// 1 lowercase character
    /// 1 digit
    /// </summary>
    /// <param name="password"></param>
    /// <returns></returns>
    public static bool IsStrongPassword(string password)
    {
        // && stops at the first rule that fails. A null password throws in HasMinimumLength, and
        // special characters are not required.
        return HasMinimumLength(password, 8) && HasUpperCaseLetter(password) && HasLowerCaseLetter(password) && HasDigit(password);
    }
    
    public static bool HasMinimumLength(string password, int minLength)
    {
        return password.Length >= minLength;
    }
    
    public static bool HasDigit(string password)
    {
        // char.IsDigit, IsUpper and IsLower are Unicode-aware, so non-ASCII digits and accented
        // letters also count.
        return password.Any(char.IsDigit);
    }

    public static bool HasSpecialChar(string password)
    {
        char[] specialChars = "!@#$%^&*?_~-£().,".ToCharArray();

        // True when any character from the set appears, since IndexOfAny returns -1 only when none
        // do.
        return !(password.IndexOfAny(specialChars) == -1);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="password"></param>
    /// <returns>True if UpperCaseLetter Exists</returns>
    public static bool HasUpperCaseLetter(string password)
    {
        return password.Any(char.IsUpper);
    }
    
    public static bool HasLowerCaseLetter(string password)
    {
        return password.Any(char.IsLower);
    }

    public static bool IsUrl(string url)
    {
        // Relative paths fail; only complete absolute URIs pass.
        return Uri.IsWellFormedUriString(url, UriKind.Absolute);
    }

    public static bool CheckTipData(TipData tipData)
    {
        // A tip passes when it is enabled and at least one of imageURL or videoURL is a
        // well-formed absolute URI; the other may be empty or invalid.
        if (!tipData.enabled || (string.IsNullOrEmpty(tipData.imageURL) && string.IsNullOrEmpty(tipData.videoURL)) || !(IsUrl(tipData.imageURL) || IsUrl(tipData.videoURL)))
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Validate value as date and convert it to given languageSufix. So that it can be compared correctly
    /// </summary>
    /// <param name="value"></param>
    /// <param name="fromLanguageSufix"></param>
    /// <param name="toLanguageSufix"></param>
    /// <returns></returns>
    public static string PaseDateFormat(string value, string fromLanguageSufix = "es", string toLanguageSufix = null)
    {
        // fromLanguageSufix defaults to es, so input is read day first unless another suffix is
        // passed.
        string dateConverted = ValidateDate(value, fromLanguageSufix);

        // An invalid date only produces a warning, and the empty string is returned.
        if (string.IsNullOrEmpty(dateConverted))
        {
            Debug.LogWarning(">>> PaseDateFormat: Value wrong format");
        }
        else
        {
            if (string.IsNullOrEmpty(toLanguageSufix))
            {
                toLanguageSufix = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();
            }

            // When both formats match, the validated, zero-padded text is returned as it is.
            if (fromLanguageSufix != toLanguageSufix)
            {
                string[] parts = dateConverted.Split('/');
                string day, month, year;

                // As in ValidateDate, only es puts the day first, and any other suffix is treated
                // as month first.
                if (fromLanguageSufix == "es")
                {
                    day = parts[0];
                    month = parts[1];
                    year = parts[2];
                }
                else
                {
                    month = parts[0];
                    day = parts[1];
                    year = parts[2];
                }
                
                // Swaps the day and month: 5/3/1990 from es to another suffix is validated as
                // 05/03/1990 and returned as 03/05/1990.
                if (toLanguageSufix == "es")
                {
                    dateConverted = day + "/" + month + "/" + year;
                }
                else
                {
                    dateConverted = month + "/" + day + "/" + year;
                }
            }    
        }

        return dateConverted;
    }
    
    public static string StringToNoAccents(string txt)
    {
        // FormD splits accented letters into a base letter plus combining marks, and dropping the
        // NonSpacingMark characters leaves the base letter, so canción becomes cancion and ñ
        // becomes n.
        string normalized = txt.Normalize(NormalizationForm.FormD);
        return new string(normalized.Where(c =>
            System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) !=
            System.Globalization.UnicodeCategory.NonSpacingMark).ToArray());
    }

    public static string CombineStats(this int value, int total)
    {
        // Formats the two numbers as value/total, so 3 and 10 give 3/10.
        return value.ToString() + "/" + total.ToString();
    }

    public static string GetVersion()
    {
        return "v." + Application.version;
    }
}
