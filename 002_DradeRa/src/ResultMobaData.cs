/*
 * Extends a training result with the champion stats used in the run. They are copied from a
 * ChampionSO and stored as extra dictionary entries after the base ones.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ResultMobaData : ResultData
{
    public bool isMelee;
    public int health;
    public int attackDamage;
    public float attackRange;
    public float projectileSpeed;
    public float attackSpeed;
    public string championKey;

    /// <summary>
    /// Snapshots the champion's values so the result no longer depends on the asset.
    /// </summary>
    public void SaveChampionData(ChampionSO championSo)
    {
        isMelee = championSo.isMelee;
        health = championSo.health;
        attackDamage = championSo.attackDamage;
        attackRange = championSo.attackRange;
        projectileSpeed = championSo.projectileSpeed;
        attackSpeed = championSo.attackSpeed;
        championKey = championSo.keyName;
    }
    
    /// <summary>
    /// Base entries are written first. These keys are added to the same dictionary, so they must
    /// not reuse base key names.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("isMelee", isMelee);
        fs.Add("health", health);
        fs.Add("attackDamage", attackDamage);
        fs.Add("attackRange", attackRange);
        fs.Add("projectileSpeed", projectileSpeed);
        fs.Add("attackSpeed", attackSpeed);
        fs.Add("championKey", championKey);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        isMelee = FSConverter.ToBool("isMelee", fs, false, true);
        health = FSConverter.ToInt("health", fs, 0, true);
        attackDamage = FSConverter.ToInt("attackDamage", fs, 0, true);
        attackRange = FSConverter.ToFloat("attackRange", fs, 0, true);
        projectileSpeed = FSConverter.ToFloat("projectileSpeed", fs, 0, true);
        attackSpeed = FSConverter.ToFloat("attackSpeed", fs, 0f, true);
        championKey = FSConverter.ToString("championKey", fs, "", true);
    }
}
