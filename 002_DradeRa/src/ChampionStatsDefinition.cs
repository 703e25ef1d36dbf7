/*
 * Exposes five champion stats as properties that read and write straight through to a ChampionSO,
 * so changes land on that object rather than on this one. SetChampionSO must be called before any
 * stat property or WillStatsChange is used, because each getter dereferences it. Serialize and
 * Deserialize do nothing.
 */
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

public class ChampionStatsDefinition : IFSSerializable
{
    private ChampionSO championSO;

    public int health
    {
        get { return this.championSO.health; }
        set { this.championSO.health = value; }
    }
    public int speed
    {
        get { return this.championSO.speed; }
        set { this.championSO.speed = value; }
    }
    public int attackDamage
    {
        get { return this.championSO.attackDamage; }
        set { this.championSO.attackDamage = value; }
    }
    public float attackSpeed
    {
        get { return this.championSO.attackSpeed; }
        set { this.championSO.attackSpeed = value; }
    }
    public float attackRange
    {
        get { return this.championSO.attackRange; }
        set { this.championSO.attackRange = value; }
    }

    public virtual void Serialize(Dictionary<string, object> fs)
    {
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
    }

    public ChampionSO GetChampionSO()
    {
        return this.championSO;
    }

    public void SetChampionSO(ChampionSO championSO)
    {
        this.championSO = championSO;
    }

    /// <summary>
    /// Checks whether any public property holds a non-zero value.
    /// </summary>
    /// <returns>True if any int or float property is non-zero, false otherwise.</returns>
    public bool WillStatsChange()
    {
        // Uses the declared type rather than GetType, so only the five stat properties shown here
        // are checked, and each is an int or a float. For example, health 0, speed 0, attackDamage
        // 0, attackSpeed 0.5 and attackRange 0 returns true.
        return typeof(ChampionStatsDefinition).GetProperties(BindingFlags.Public | BindingFlags.Instance).Any(p =>
        {
            var value = p.GetValue(this);

            switch (value)
            {
                case int value1:
                    return value1 != 0;
                case float value2:
                    return value2 != 0;
                default:
                    return false;
            }
        });
    }
}
