/*
 * Holds a TowerSO for tower progression and exposes only damage and attack speed as pass-through
 * properties. It stores the object under "towerProgression", a key distinct from TowerDefinition's
 * "tower", so both can share one dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerProgressionDefinition : IFSSerializable
{
    private TowerSO towerSO;

    public int damage { get => towerSO.attackDamage; set => towerSO.attackDamage = value; }
    public float attackSpeed { get => towerSO.attackSpeed; set => towerSO.attackSpeed = value; }

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("towerProgression", FSConverter.TowerToJson(towerSO));
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        towerSO = FSConverter.ToTower("towerProgression", fs, true);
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
