/*
 * Asset mapping league ranks to level numbers through a list of rank and level pairs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (
    fileName = "RoutineRankToLevelConverter",
    menuName = "ScriptableObjects/WeeklyRoutine/RanksToLevelConverter"
)]
public class RankToLevelConverterSO : ScriptableObject
{
    [SerializeField] List<RankToLevelData> rankToLevelList;

    public int GetRankLevel ( LeagueRank rank )
    {
        // Linear scan where the first matching entry wins; a rank with no entry falls back to
        // level 1.
        foreach( var element in rankToLevelList )
        {
            if( element.rank == rank )
                return element.level;
        }
        return 1;
    }

    [System.Serializable]
    private struct RankToLevelData
    {
        public LeagueRank rank;
        public int level;
    }
}
