/*
 * Carries four champion stat sets, a base and an increment for both player and enemy, each wrapped
 * in a ChampionStatsDefinition. Serialize turns each wrapped champion object into its stored form
 * through FSConverter.ChampionToJson. Deserialize creates a fresh wrapper for each key and fills
 * it from FSConverter.ToChampion, replacing any previous wrappers.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAndEnemyStatsDefinition : IFSSerializable
{
    public ChampionStatsDefinition playerStats;
    public ChampionStatsDefinition playerStatsIncrement;
    public ChampionStatsDefinition enemyStats;
    public ChampionStatsDefinition enemyStatsIncrement;


    public virtual void Serialize(Dictionary<string, object> fs)
    {
        // All four fields must be non-null here, since each one is dereferenced to fetch its
        // champion object.
        fs.Add("playerStats", FSConverter.ChampionToJson(playerStats.GetChampionSO()));
        fs.Add("playerStatsIncrement", FSConverter.ChampionToJson(playerStatsIncrement.GetChampionSO()));

        fs.Add("enemyStats", FSConverter.ChampionToJson(enemyStats.GetChampionSO()));
        fs.Add("enemyStatsIncrement", FSConverter.ChampionToJson(enemyStatsIncrement.GetChampionSO()));
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        playerStats = new ChampionStatsDefinition();
        playerStats.SetChampionSO(FSConverter.ToChampion("playerStats", fs, true));
        playerStatsIncrement = new ChampionStatsDefinition();
        playerStatsIncrement.SetChampionSO(FSConverter.ToChampion("playerStatsIncrement", fs, true));

        enemyStats = new ChampionStatsDefinition();
        enemyStats.SetChampionSO(FSConverter.ToChampion("enemyStats", fs, true));
        enemyStatsIncrement = new ChampionStatsDefinition();
        enemyStatsIncrement.SetChampionSO(FSConverter.ToChampion("enemyStatsIncrement", fs, true));
    }
}
