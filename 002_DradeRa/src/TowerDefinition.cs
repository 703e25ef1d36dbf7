/*
 * Exposes tower stats as properties that read and write straight through to a held TowerSO, and
 * serializes that object as one value under "tower". Vision range, attack range and projectile
 * speed are converted on the way out by EasingUtil.EspaceUniToLol and on the way in by
 * EspaceLolToUni. Health, gold, damage and attack speed pass through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerDefinition : IFSSerializable
{
    private TowerSO towerSO;

    /// <summary>
    /// Every property dereferences towerSO, so Deserialize or SetTowerSO has to run first.
    /// </summary>
    public int health { get => towerSO.health; set => towerSO.health = value; }

    public float visionRange
    {
        get => EasingUtil.EspaceUniToLol(towerSO.visionRange);
        set => towerSO.visionRange = EasingUtil.EspaceLolToUni(value);
    }
    public int gold { get => towerSO.gold; set => towerSO.gold = value; }
    public int damage { get => towerSO.attackDamage; set => towerSO.attackDamage = value; }
    public float attackSpeed { get => towerSO.attackSpeed; set => towerSO.attackSpeed = value; }

    public float attackRange
    {
        get => EasingUtil.EspaceUniToLol(towerSO.attackRange);
        set => towerSO.attackRange = EasingUtil.EspaceLolToUni(value);
    }

    public float projectileSpeed
    {
        get => EasingUtil.EspaceUniToLol(towerSO.projectileSpeed);
        set => towerSO.projectileSpeed = EasingUtil.EspaceLolToUni(value);
    }


    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("tower", FSConverter.TowerToJson(towerSO));
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        towerSO = FSConverter.ToTower("tower", fs, true);
    }

    public TowerSO GetTowerSO()
    {
        return towerSO;
    }

    public void SetTowerSO(TowerSO towerSO)
    {
        this.towerSO = towerSO;
    }
}
