using System;
using System.Globalization;

/// <summary>
/// Converts timestamps to day keys ("yyyy-MM-dd") based on the LOCAL device date.
/// Month keys are the local "yyyy-MM" prefix of that day key.
/// </summary>
public static class ResultsDateUtil
{
    public const string DAY_KEY_FORMAT = "yyyy-MM-dd";
    public const string MONTH_KEY_FORMAT = "yyyy-MM";

    public static string ToDayKey(DateTimeOffset timestamp)
    {
        // LocalDateTime ties the key to the device time zone. For example, an instant late in the
        // UTC evening may already fall on the next day in a zone ahead of UTC. InvariantCulture
        // keeps the format the same whatever the device locale.
        return timestamp.LocalDateTime.ToString(DAY_KEY_FORMAT, CultureInfo.InvariantCulture);
    }

    public static string TodayKey()
    {
        return ToDayKey(DateTimeOffset.Now);
    }

    /// <summary>
    /// Null, empty or keys under 7 characters come back unchanged. Otherwise the first 7
    /// characters, "yyyy-MM", are returned.
    /// </summary>
    public static string MonthKeyFromDayKey(string dayKey)
    {
        return string.IsNullOrEmpty(dayKey) || dayKey.Length < MONTH_KEY_FORMAT.Length
            ? dayKey
            : dayKey.Substring(0, MONTH_KEY_FORMAT.Length);
    }

    public static string MonthKey(int year, int month)
    {
        // Padding matches MonthKeyFromDayKey output. Year 987, month 3 gives "0987-03".
        return $"{year:D4}-{month:D2}";
    }

    public static bool TryParseDayKey(string dayKey, out DateTime day)
    {
        // Only the exact "yyyy-MM-dd" layout parses. Null or any other layout returns false.
        return DateTime.TryParseExact(dayKey, DAY_KEY_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
    }

    /// <summary>The streak currently DISPLAYED. A streak is a consecutive-day run: the stored
    /// value is shown while the last training day is today or yesterday (the next session can
    /// still continue the run). Once today is >=2 days after the last training day, or the last
    /// training day lies in the future, 0 is shown.</summary>
    public static int StreakDaysToDisplay(int currentStreakDays, string lastTrainingDay)
    {
        if (!TryParseDayKey(lastTrainingDay, out var last))
        {
            return 0;
        }

        // DateTime.Today is local, matching the local day keys. A last day of yesterday gives gap
        // 1 and the streak is shown; two days ago gives gap 2 and 0 is shown.
        int gap = (DateTime.Today - last.Date).Days;
        if (gap < 0 || gap > 1)
        {
            return 0;
        }

        return currentStreakDays;
    }
}
