/*
 * Keeps an ordered list of daily routines, the index of the current day, a lazily created ID and a
 * creation timestamp. Serialize writes all of these into a dictionary, with each day nested under
 * a "Day_i" key. Deserialize rebuilds the list from that dictionary and may advance the current
 * day. ForwardOneDay and RewindOneDay move the index while keeping it within the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeeklyRoutine : IFSSerializable
{
    /// <summary>
    /// List index equals the routine day number that _currentDay points at.
    /// </summary>
    List<DailyRoutine> _weeklyRoutine;

    int _currentDay;
    public int CurrentDay => _currentDay;

    string _weeklyRoutineID = "";

    public string WeeklyRoutineID
    {
        get
        {
            // Created on first read when empty, as 32 hex digits with no hyphens; HasID checks
            // without creating one.
            if (string.IsNullOrEmpty(_weeklyRoutineID))
            {
                _weeklyRoutineID = Guid.NewGuid().ToString("N");
                Debug.Log(">>>WeeklyRoutine - Generating Weekly Routine ID: " + _weeklyRoutineID);
            }

            return _weeklyRoutineID;
        }
        private set => _weeklyRoutineID = value;
    }

    public bool HasID()
    {
        return !string.IsNullOrEmpty(_weeklyRoutineID);
    }
    
    /// <summary>
    /// Stays -1 until set; a load without the key sets it to 0.
    /// </summary>
    long _creationTimestamp = -1;

    /// <summary>
    /// Set only by Deserialize, so a routine built with AddRoutineDay reports -1.
    /// </summary>
    int _routineTotalDays = -1;
    public int RoutineTotalDays => _routineTotalDays;

    public List<DailyRoutine> GetRoutines() => _weeklyRoutine;

    public WeeklyRoutine()
    {
        _weeklyRoutine = new List<DailyRoutine>();
    }

    void SetRoutine(List<DailyRoutine> routines)
    {
        _weeklyRoutine = routines;
    }

    public void AddRoutineDay(DailyRoutine routine)
    {
        _weeklyRoutine.Add(routine);
    }

    public void SetCreationTimestamp(long timestamp)
    {
        _creationTimestamp = timestamp;
    }

    public Routine GetTodaysRoutine()
    {
        // Throws when the list is empty or _currentDay lies outside it.
        return _weeklyRoutine[_currentDay];
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        Debug.Log(">>>WeeklyRoutine: Serializing");

        Dictionary<string, object> routineDict = new Dictionary<string, object>();

        // Today's day-of-year is written on every save, whether or not a day was completed.
        fs.Add("dayOfYearLastRoutineCompleted", DateTimeOffset.Now.DayOfYear);
        fs.Add("currentRoutineDay", _currentDay);
        // Reading the property creates an ID if none exists, so saved data always carries one.
        fs.Add("weeklyRoutineID", WeeklyRoutineID);
        fs.Add("creationTimestamp", _creationTimestamp);
        fs.Add("totalDays", _weeklyRoutine.Count);

        for (int i = 0; i < _weeklyRoutine.Count; i++)
        {
            Dictionary<string, object> dailyRoutineFS = new Dictionary<string, object>();
            _weeklyRoutine[i].Serialize(dailyRoutineFS);
            // Seven days give the keys Day_0 to Day_6; Deserialize reads as many keys as
            // "totalDays" says.
            routineDict.Add($"Day_{i}", dailyRoutineFS);
        }

        fs.Add("WeeklyRoutine", routineDict);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Debug.Log(">>>WeeklyRoutine: Deserializing");

        if (!fs.ContainsKey("WeeklyRoutine"))
        {
            Debug.Log(">>>WeeklyRoutine: Couldn't deserialize Weekly Routine. 'WeeklyRoutine' Dictionary not found.");
            // Without the nested dictionary, the routine keeps its current state.
            return;
        }

        Dictionary<string, object> weeklyRoutineFs = FSConverter.ToDictionary("WeeklyRoutine", fs, true);

        _routineTotalDays = FSConverter.ToInt("totalDays", fs, -1, true);

        if (_routineTotalDays == -1)
        {
            // Returns after _routineTotalDays has already been set to -1, with the list and
            // current day unchanged.
            Debug.LogError(
                ">>>WeeklyRoutine/Deserialize: Couldn't find 'routineDays' variable. Aborting Deserialization");
            return;
        }

        _currentDay = FSConverter.ToInt("currentRoutineDay", fs, 0, true);

        _creationTimestamp = FSConverter.ToLong("creationTimestamp", fs, 0, true);

        _weeklyRoutineID = FSConverter.ToString("weeklyRoutineID", fs, "", true);

        // Defaults to today, so data without this key never advances the day on load.
        int dayOfYearLastRoutineCompleted =
            FSConverter.ToInt("dayOfYearLastRoutineCompleted", fs, DateTimeOffset.Now.DayOfYear, true);

        List<DailyRoutine> routines = new List<DailyRoutine>();

        for (int i = 0; i < _routineTotalDays; i++)
        {
            Dictionary<string, object> routineFS = FSConverter.ToDictionary($"Day_{i}", weeklyRoutineFs, true);
            DailyRoutine dailyRoutine = new DailyRoutine();
            dailyRoutine.Deserialize(routineFS);
            routines.Add(dailyRoutine);
        }

        SetRoutine(routines);

        // Moves on only when the current day is completed and was last saved on an earlier
        // calendar day. With at least one day, throws if currentRoutineDay is at or beyond totalDays.
        if (_weeklyRoutine.Count > 0 && _weeklyRoutine[_currentDay].IsRoutineCompleted())
        {
            Debug.Log($">>> Routine Day {_currentDay} is completed!");

            // Only the day-of-year number is compared, not the year; a day 2 completed on day 100
            // and loaded on day 101 becomes day 3.
            if (dayOfYearLastRoutineCompleted != DateTimeOffset.Now.DayOfYear)
            {
                Debug.Log(">>> Routine is completed, is a new day and we move to Next Routine Day.");
                ChangeDay();
            }
            else
            {
                Debug.Log(
                    $">>> Routine is completed, but is the same day as before. Current day: {DateTimeOffset.Now.DayOfYear}. Day Of Year Last Routine Completed: {dayOfYearLastRoutineCompleted}");
            }
        }

        Debug.Log($">>>Weekly Routine finished deserializing: Routines: {_weeklyRoutine.Count}");
    }

    void ChangeDay()
    {
        _currentDay++;

        // Keeps the index on the last day: with 7 days, index 6 becomes 7 and is set back to 6
        // with a warning.
        if (_currentDay >= _weeklyRoutine.Count)
        {
            _currentDay = _weeklyRoutine.Count - 1;
            Debug.LogWarning(">>>Routine Count Limit reached!");
        }

        Debug.Log($">>>New routine day: {_currentDay}!");
    }

    /// <summary>
    /// Same clamp as ChangeDay, with no completion check and no log.
    /// </summary>
    public void ForwardOneDay()
    {
        _currentDay++;
        if (_currentDay >= _weeklyRoutine.Count)
        {
            _currentDay = _weeklyRoutine.Count - 1;
        }
    }

    public void RewindOneDay()
    {
        _currentDay--;
        if (_currentDay < 0)
        {
            _currentDay = 0;
        }
    }

    /// <summary>
    /// An empty list counts as completed, since Enumerable.All returns true for no elements.
    /// </summary>
    public bool IsCompleted()
    {
        return _weeklyRoutine.All(dailyRoutine => dailyRoutine.IsRoutineCompleted());
    }
}
