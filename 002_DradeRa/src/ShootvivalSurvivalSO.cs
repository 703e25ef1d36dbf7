/*
 * Defines the survival Shootvival asset. It mirrors the standard Shootvival settings, but every
 * minion, melee champion, attack speed and cooldown value is a logarithmic wrapper, and the spawn
 * part is a progression definition. Serialize lets the base and the three nested parts write
 * first, then has each wrapper write itself under a key named after its field. Deserialize
 * recreates the nested parts and builds each wrapper with a constructor that takes that same key,
 * so the key strings in the two methods must match one for one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShootvivalSurvivalSO", menuName = "Scriptable Objects/ShootvivalSurvivalSO")]
[System.Serializable]
public class ShootvivalSurvivalSO : TrainingParentSO
{
    [Header("ShootvivalSO")]
    public SurvivalDefinition trainingDefinition;
    /// <summary>
    /// The progression form of the chasing caster spawn settings, which serializes its own keys
    /// into the shared dictionary.
    /// </summary>
    public ChasingCastersSpawnProgressionDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    [Tooltip("The speed of the minions. A speed of 500 is just a tiny bit slower than a lethality player.")]
    public IntLogaritmic minionSpeed;
    [Tooltip("The amount of minions that can spawn per second. The actual rate is probably half this number because player has a 0.5s counter between minions.")]
    public FloatLogaritmic minionsPerSecond;
    [Tooltip("The amount of lives minions has. Minion lives works as following: 1 life = 1 minion taken down per auto attack, 2 lives = 2 minion taken down per auto right now... or something like that yeah i gotta go i'm on a small break right now")]
    public IntLogaritmic minionLives;
    [Tooltip("The amount of maximum minions alive at once. If 12 minions is set and 12 minions spawn, a new minion wont spawn until all 12 are dead.")]
    public IntLogaritmic maxMinionsAlive;
    /// <summary>
    /// The melee champion values use the same wrapper types as the matching minion values: int
    /// wrappers for speed, lives and caps, and a float wrapper for the spawn rate.
    /// </summary>
    public IntLogaritmic meleeChampionSpeed;
    public FloatLogaritmic meleeChampionsPerSecond;
    public IntLogaritmic meleeChampionLives;
    public IntLogaritmic maxMeleeChampionsAlive;
    [Tooltip("This setting is deprecated and should always be 1.0. This setting will lagg the scene if set over 2.0")]
    public FloatLogaritmic playerAttackSpeed;
    [Tooltip("The amount of seconds it takes till your flash is off cooldown.")]
    public FloatLogaritmic flashCooldown;
    [Tooltip("The amount of seconds it takes till your ghost is off cooldown.")]
    public FloatLogaritmic ghostCooldown;

    /// <summary>
    /// All nested parts and every wrapper must be assigned, because each is dereferenced without a
    /// check. The key strings written here must not collide with keys from the base or nested
    /// parts.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);

        // The key passed to each wrapper is the field name, for example "minionSpeed". The same
        // string must be used when the wrapper is constructed in Deserialize.
        minionSpeed.Serialize("minionSpeed", fs);
        minionsPerSecond.Serialize("minionsPerSecond", fs);
        minionLives.Serialize("minionLives", fs);
        maxMinionsAlive.Serialize("maxMinionsAlive", fs);
        meleeChampionSpeed.Serialize("meleeChampionSpeed", fs);
        meleeChampionsPerSecond.Serialize("meleeChampionsPerSecond", fs);
        meleeChampionLives.Serialize("meleeChampionLives", fs);
        maxMeleeChampionsAlive.Serialize("maxMeleeChampionsAlive", fs);
        playerAttackSpeed.Serialize("playerAttackSpeed", fs);
        flashCooldown.Serialize("flashCooldown", fs);
        ghostCooldown.Serialize("ghostCooldown", fs);
    }

    /// <summary>
    /// Nested parts are replaced by new objects before reading, so the loaded asset reflects only
    /// fs.
    /// </summary>
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnProgressionDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);

        // Each wrapper is constructed from the key it was written under. A mismatch between the
        // two methods would make that value unreadable.
        minionSpeed = new IntLogaritmic("minionSpeed", fs);
        minionsPerSecond = new FloatLogaritmic("minionsPerSecond", fs);
        minionLives = new IntLogaritmic("minionLives", fs);
        maxMinionsAlive = new IntLogaritmic("maxMinionsAlive", fs);
        meleeChampionSpeed = new IntLogaritmic("meleeChampionSpeed", fs);
        meleeChampionsPerSecond = new FloatLogaritmic("meleeChampionsPerSecond", fs);
        meleeChampionLives = new IntLogaritmic("meleeChampionLives", fs);
        maxMeleeChampionsAlive = new IntLogaritmic("maxMeleeChampionsAlive", fs);
        // The attack speed and both cooldowns are rebuilt as float wrappers, matching how they
        // were written.
        playerAttackSpeed = new FloatLogaritmic("playerAttackSpeed", fs);
        flashCooldown = new FloatLogaritmic("flashCooldown", fs);
        ghostCooldown = new FloatLogaritmic("ghostCooldown", fs);
    }
}
