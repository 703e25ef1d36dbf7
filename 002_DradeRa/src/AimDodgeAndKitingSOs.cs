/*
 * Holds the level settings for the combined aim, dodge, kiting, last-hit and tower-hit training
 * modes and converts them to and from one flat string-keyed dictionary. Every class writes through
 * TrainingParentSO first, which adds the "level" entry, then hands the same dictionary to each of
 * its definition objects in turn, so all of them share one key space. Deserialize mirrors this: it
 * reads the base entries, then builds a fresh instance of every definition and lets it read its
 * own keys from that dictionary. The Survival variants swap SurvivalDefinition in for
 * StandardDefinition and use progression definitions or Logaritmic values for some settings.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Combined mode settings: a StandardDefinition for the run plus player and enemy stats, a dummy
/// and an ability turret. Serialize dereferences all four fields, so each must be assigned first; a
/// null one throws NullReferenceException after the earlier parts have already been added to the
/// dictionary.
/// </summary>
public class AimDodgeKitingSO: TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition playerAndEnemyStatsDefinition;
    public DummyDefinition dummyDefinition;
    public AbilitiesTurretDefinition abilitiesTurretDefinition;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        // base.Serialize goes first so the "level" entry is in place; every write uses
        // Dictionary.Add, so any key written twice, by the base or by two definitions, throws
        // ArgumentException, and definitions must keep their key names distinct.
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerAndEnemyStatsDefinition.Serialize(fs);
        dummyDefinition.Serialize(fs);
        abilitiesTurretDefinition.Serialize(fs);

    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // A new instance is created instead of filling the existing one, so values set on the old
        // object in the inspector or in code are dropped; what ends up here comes only from the
        // dictionary and from how StandardDefinition.Deserialize treats missing keys.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        playerAndEnemyStatsDefinition = new PlayerAndEnemyStatsDefinition();
        playerAndEnemyStatsDefinition.Deserialize(fs);
        dummyDefinition = new DummyDefinition();
        dummyDefinition.Deserialize(fs);
        abilitiesTurretDefinition = new AbilitiesTurretDefinition();
        abilitiesTurretDefinition.Deserialize(fs);

    }
}

/// <summary>
/// Survival form of the aim, dodge and kiting mode: SurvivalDefinition plus progression versions of
/// the dummy and turret, while the player and enemy stats stay a plain
/// PlayerAndEnemyStatsDefinition held in kitingDefinition.
/// </summary>
public class AimDodgeKitingSurvivalSO : TrainingParentSO
{ 
    public SurvivalDefinition trainingDefinition;
     public DummyProgressionDefinition dummyDefinition;
     public AbilitiesTurretProgressionDefinition abilitiesTurretDefinition;
     public PlayerAndEnemyStatsDefinition kitingDefinition;

     public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        dummyDefinition.Serialize(fs);
        abilitiesTurretDefinition.Serialize(fs);
        kitingDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        dummyDefinition = new DummyProgressionDefinition();
        dummyDefinition.Deserialize(fs);
        abilitiesTurretDefinition = new AbilitiesTurretProgressionDefinition();
        abilitiesTurretDefinition.Deserialize(fs);
        kitingDefinition = new PlayerAndEnemyStatsDefinition();
        kitingDefinition.Deserialize(fs);
    }

}

/// <summary>
/// Aim and dodge mode with last hitting: a plain championDamage number alongside idle counter,
/// minion wave and chasing caster definitions.
/// </summary>
public class AimDodgeLastHitSO: TrainingParentSO
{
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions;
    public MinionWaveDefinition minionWaveDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // nameof ties the stored key to the field name, so the key is "championDamage"; renaming
        // the field changes the key and stops reading values stored under the old one.
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        // Serialize writes the minion wave before the chasing casters while the fields are
        // declared the other way round; reading does not depend on either order because entries
        // are looked up by key.
        minionWaveDefinition.Serialize(fs); 
        ChasingCastersSpawnDefinitions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveDefinition();
        minionWaveDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
    }
}


/// <summary>
/// Survival form of the last-hit mode: championDamage stays a plain int, the idle counter, minion
/// wave and chasing casters switch to progression definitions, and a TowerProgressionDefinition is
/// added with no plain TowerDefinition beside it.
/// </summary>
public class AimDodgeLasthitSOSurvival : TrainingParentSO
{
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions;
    public TowerProgressionDefinition towerProgressionDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs); 
        towerProgressionDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
        towerProgressionDefinition = new TowerProgressionDefinition();
        towerProgressionDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
    }
}

/// <summary>
/// Dodge mode within the aim set: chasing casters, a movement restriction and a flashCooldown
/// stored as a plain float under its field name.
/// </summary>
public class AimDodgeSO: TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    public float flashCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);
        fs.Add(nameof(flashCooldown), flashCooldown);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
        flashCooldown = FSConverter.ToFloat(nameof(flashCooldown), fs, 0f, true);
    }
}

/// <summary>
/// Survival form of AimDodgeSO; flashCooldown becomes a FloatLogaritmic that writes itself under
/// the name passed in and is rebuilt through its (name, dictionary) constructor rather than a
/// Deserialize call.
/// </summary>
public class AimDodgeSurvivalSO: TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    public FloatLogaritmic flashCooldown;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);
        // Unlike the definition objects, FloatLogaritmic takes its key name as an argument, so the
        // caller decides where its entries go; here it is the field name through nameof.
        flashCooldown.Serialize(nameof(flashCooldown), fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
        flashCooldown = new FloatLogaritmic(nameof(flashCooldown), fs);
    }
}
/// <summary>
/// Tower-hit variant of the aim and dodge mode: the same fields as AimDodgeLastHitSO plus a plain
/// TowerDefinition, written after the chasing casters.
/// </summary>
public class AimDodgeTowerHitSO: TrainingParentSO
{
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions;
    public TowerDefinition towerDefinition;
    public MinionWaveDefinition minionWaveDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        towerDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveDefinition();
        minionWaveDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
    }
}

/// <summary>
/// Survival tower-hit variant: keeps a plain TowerDefinition and adds a TowerProgressionDefinition
/// beside it, so both write into the same dictionary and their keys must not collide.
/// </summary>
public class AimDodgeTowerHitSurvivalSO: TrainingParentSO
{
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions;
    public TowerDefinition towerDefinition;
    public TowerProgressionDefinition towerProgressionDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add(nameof(championDamage), championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
        towerProgressionDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt(nameof(championDamage), fs, 0, true);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
        towerProgressionDefinition = new TowerProgressionDefinition();
        towerProgressionDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
    }
}

/// <summary>
/// Aim and kiting without dodge: stats, a dummy and the StandardDefinition, with no ability turret.
/// </summary>
public class AimKitingSO: TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition playerAndEnemyStatsDefinition;
    public DummyDefinition dummyDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        playerAndEnemyStatsDefinition.Serialize(fs);
        trainingDefinition.Serialize(fs);    
        dummyDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Reads stats, dummy, then training, an order that differs from Serialize; this has no
        // effect because every definition looks its values up by key.
        playerAndEnemyStatsDefinition = new PlayerAndEnemyStatsDefinition();
        playerAndEnemyStatsDefinition.Deserialize(fs);
        dummyDefinition = new DummyDefinition();
        dummyDefinition.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

    }
}

/// <summary>
/// Survival form of AimKitingSO; the stats field shares its type's name, and C# still resolves new
/// PlayerAndEnemyStatsDefinition() to the type.
/// </summary>
public class AimKitingSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public DummyProgressionDefinition dummyDefinition;
    public PlayerAndEnemyStatsDefinition PlayerAndEnemyStatsDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);    
        dummyDefinition.Serialize(fs);
        PlayerAndEnemyStatsDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        dummyDefinition = new DummyProgressionDefinition();
        dummyDefinition.Deserialize(fs);
        PlayerAndEnemyStatsDefinition = new PlayerAndEnemyStatsDefinition();
        PlayerAndEnemyStatsDefinition.Deserialize(fs);

    }

}
