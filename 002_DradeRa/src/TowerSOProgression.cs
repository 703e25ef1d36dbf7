/// <summary>
/// A TowerSO parameter that grows linearly per cycle. Once GetCycle reports a cycle above zero,
/// GetValue builds a new TowerSO from the initial one and sets each stat to the initial stat plus
/// the cycle times the matching stat of progressionValue, while speed is forced to 0; at cycle 0 it
/// returns the initial object itself. Example: health 100 with a progression health of 20 at cycle
/// 3 gives 160. A new object is created on every call with a positive cycle. The single-value
/// constructor sets no cycle length, so its cycle stays 0.
/// </summary>
public class TowerSOProgression : ProgressionParameterBase<TowerSO>
{
    public TowerSOProgression(TowerSO value) : base(value) {}
    public TowerSOProgression(TowerSO value, TowerSO progressionValue, float progressionCycle, ICycleGenerator cycleGenerator = null) : base(value, progressionValue, progressionCycle, cycleGenerator) {}
    public TowerSOProgression(ProgressionParameterBase<TowerSO> progressionParameter) : base(progressionParameter) {}

    public string GetKeyName()
    {
        return initialValue.keyName;
    }

    public override TowerSO GetValue()
    {
        TowerSO finalValue;
        int cycle = GetCycle();

        if (cycle > 0)
            finalValue = CalculateTowerSO(cycle);
        else
            finalValue = initialValue;

        return finalValue;
    }

    private TowerSO CalculateTowerSO(int cycle)
    {
        TowerSO newTowerSo = new TowerSO(initialValue)
        {
            health = initialValue.health + (cycle * progressionValue.health),
            visionRange = initialValue.visionRange + (cycle * progressionValue.visionRange),
            speed = 0,
            armor = initialValue.armor + (cycle * progressionValue.armor),
            magicResistance = initialValue.magicResistance + (cycle * progressionValue.magicResistance),
            attackDamage = initialValue.attackDamage + (cycle * progressionValue.attackDamage),
            attackRange = initialValue.attackRange + (cycle * progressionValue.attackRange),
            projectileSpeed = initialValue.projectileSpeed + (cycle * progressionValue.projectileSpeed),
            attackSpeed = initialValue.attackSpeed + (cycle * progressionValue.attackSpeed),
            abilityPower = initialValue.abilityPower + (cycle * progressionValue.abilityPower),
            abilityHaste = initialValue.abilityHaste + (cycle * progressionValue.abilityHaste),
            gold = initialValue.gold + (cycle * progressionValue.gold)
        };
        return newTowerSo;
    }
}
