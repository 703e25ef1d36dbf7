using System;
using System.Collections.Generic;

namespace JalteLio.Companion.Context;

/// <summary>
/// Current local time, as separate rule conditions.
///
/// Local rather than UTC on purpose: time of day and weekends are about the person's own day.
/// </summary>
internal sealed class TimeContextProvider : IContextProvider
{
    public string Name => "time";

    public void Contribute(IDictionary<string, object?> values)
    {
        DateTime now = DateTime.Now;

        values["time.hour"] = now.Hour;
        values["time.minute"] = now.Minute;
        values["time.dayOfWeek"] = now.DayOfWeek.ToString();
        // Weekend means Saturday or Sunday, whatever the local culture's week.
        values["time.isWeekend"] = now.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;
        values["time.date"] = now.ToString("yyyy-MM-dd");
    }
}
