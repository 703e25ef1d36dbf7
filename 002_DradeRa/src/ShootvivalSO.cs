/*
 * Defines the standard Shootvival training asset. It combines the training, chasing caster spawn
 * and movement restriction definitions with flat values for minions, melee champions, player
 * attack speed and summoner cooldowns. Serialize lets the base and the three nested parts write
 * into one dictionary, then adds each flat value under a key identical to its field name.
 * Deserialize recreates the nested parts as new objects and reads every flat value back from the
 * same keys.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShootvivalSO", menuName = "Scriptable Objects/ShootvivalSO")]
[System.Serializable]
public class ShootvivalSO : TrainingParentSO
{
    [Header("ShootvivalSO")]
    public StandardDefinition trainingDefinition;
    /// <summary>
    /// This spawn definition flattens itself into the shared dictionary and restores itself from
    /// it, like the other nested parts.
    /// </summary>
    public ChasingCastersSpawnDefinition ChasingCastersSpawnDefinitions;
    public MovementRestrictionDefinition movementRestriction;
    [Tooltip("The speed of the minions. A speed of 500 is just a tiny bit slower than a lethality player.")]
    public int minionSpeed;
    [Tooltip("The amount of minions that can spawn per second. The actual rate is probably half this number because player has a 0.5s counter between minions.")]
    public float minionsPerSecond;
    [Tooltip("The amount of lives minions has. Minion lives works as following: 1 life = 1 minion taken down per auto attack, 2 lives = 2 minion taken down per auto right now... or something like that yeah i gotta go i'm on a small break right now")]
    public int minionLives;
    [Tooltip("The amount of maximum minions alive at once. If 12 minions is set and 12 minions spawn, a new minion wont spawn until all 12 are dead.")]
    public int maxMinionsAlive;
    /// <summary>
    /// The melee champion settings parallel the minion settings above and are stored under keys
    /// equal to their field names. Nothing in this class clamps or validates them.
    /// </summary>
    public int meleeChampionSpeed;
    public float meleeChampionsPerSecond;
    public int meleeChampionLives;
    public int maxMeleeChampionsAlive;
    [Tooltip("This setting is deprecated and should always be 1.0. This setting will lagg the scene if set over 2.0")]
    public float playerAttackSpeed;
    [Tooltip("The amount of seconds it takes till your flash is off cooldown.")]
    public float flashCooldown;
    [Tooltip("The amount of seconds it takes till your ghost is off cooldown.")]
    public float ghostCooldown;

    /// <summary>
    /// Each of the three nested definitions must be assigned. Every flat key here must be unique
    /// across the dictionary, because Dictionary.Add throws on a repeat, and must match the key
    /// read in Deserialize.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        ChasingCastersSpawnDefinitions.Serialize(fs);
        movementRestriction.Serialize(fs);
        // From here on, each scalar is written under its own field name. For example,
        // maxMinionsAlive set to 12 is stored as "maxMinionsAlive" = 12.
        fs.Add("minionSpeed", minionSpeed);
        fs.Add("minionsPerSecond", minionsPerSecond);
        fs.Add("minionLives", minionLives);
        fs.Add("maxMinionsAlive", maxMinionsAlive);
        fs.Add("meleeChampionSpeed", meleeChampionSpeed);
        fs.Add("meleeChampionsPerSecond", meleeChampionsPerSecond);
        fs.Add("meleeChampionLives", meleeChampionLives);
        fs.Add("maxMeleeChampionsAlive", maxMeleeChampionsAlive);
        fs.Add("playerAttackSpeed", playerAttackSpeed);
        fs.Add("flashCooldown", flashCooldown);
        fs.Add("ghostCooldown", ghostCooldown);
    }

    /// <summary>
    /// Nested parts are recreated before they read, so inspector objects do not survive a load.
    /// </summary>
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        ChasingCastersSpawnDefinitions = new ChasingCastersSpawnDefinition();
        ChasingCastersSpawnDefinitions.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
        // Integer fields go through FSConverter.ToInt and fractional ones through ToFloat,
        // matching the type each field was written with.
        minionSpeed = FSConverter.ToInt("minionSpeed", fs, 0, true);
        minionsPerSecond = FSConverter.ToFloat("minionsPerSecond", fs, 0f, true);
        minionLives = FSConverter.ToInt("minionLives", fs, 0, true);
        maxMinionsAlive = FSConverter.ToInt("maxMinionsAlive", fs, 0, true);
        meleeChampionSpeed = FSConverter.ToInt("meleeChampionSpeed", fs, 0, true);
        meleeChampionsPerSecond = FSConverter.ToFloat("meleeChampionsPerSecond", fs, 0f, true);
        meleeChampionLives = FSConverter.ToInt("meleeChampionLives", fs, 0, true);
        maxMeleeChampionsAlive = FSConverter.ToInt("maxMeleeChampionsAlive", fs, 0, true);
        playerAttackSpeed = FSConverter.ToFloat("playerAttackSpeed", fs, 0f, true);
        // The two cooldowns are read as seconds in float form, the same form Serialize wrote.
        flashCooldown = FSConverter.ToFloat("flashCooldown", fs, 0f, true);
        ghostCooldown = FSConverter.ToFloat("ghostCooldown", fs, 0f, true);
        
    }
}
