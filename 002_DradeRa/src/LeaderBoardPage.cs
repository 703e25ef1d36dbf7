/*
 * Plain serializable shapes for one page of leaderboard data: the board description, its entries,
 * the caller's own entry and cursors to neighbouring pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LeaderBoardPage
{
    public bool ok;
    public LeaderBoardInfo board;
    public string reason;

    public List<LeaderBoardEntry> entries = new List<LeaderBoardEntry>();
    public LeaderBoardEntry me;
    public string nextCursor, prevCursor;
    
    /// <summary>
    /// Availability depends only on board info being present, not on ok.
    /// </summary>
    public bool IsAvailable => board != null;
}

[Serializable]
public class LeaderBoardInfo
{
    public string boardId;
    public string trainingKey;
    public int level;
    public string season;
    public PeriodInfo period;
    public string scope;

    [Serializable]
    public class PeriodInfo
    {
        public string kind;
        public string key;
    }
}

[Serializable]
public class LeaderBoardEntry
{
    /// <summary>
    /// Nullable, so an entry can exist without a ranked position.
    /// </summary>
    public int? position;
    public string uid;
    public string username;
    public int score;
    public string championKey;
    public DateTimeOffset ts;

    public bool isMe;
    public bool inPage;
}
