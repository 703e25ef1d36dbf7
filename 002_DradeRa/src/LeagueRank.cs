/*
 * Ranks run in order from Unranked = 0 to Challenger = 10. MAX = 11 equals the number of members
 * before it, so it can serve as a count or bound.
 */
using System;

[Serializable]
public enum LeagueRank
{
    Unranked,
    Iron,
    Bronze,
    Silver,
    Gold,
    Platinum,
    Emerald,
    Diamond,
    Master,
    GrandMaster,
    Challenger,

    MAX
}
