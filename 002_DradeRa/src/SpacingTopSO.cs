/*
 * Asset holding the tunable settings of the Spacing Top sub-training: duration, gold rewards and
 * penalties, AI and patience definitions, player speed, spawn distances from the dummy and passive
 * gold income. It also holds one chasing-caster definition each for the melee and ranged enemy.
 * Serialize flattens them into a string-keyed dictionary, with the two enemy definitions nested
 * under "enemies". Deserialize rebuilds every part from such a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the parameters for the Spacing Top sub-training.
/// </summary>
[CreateAssetMenu(fileName = "NewSpacingTopSO", menuName = "ScriptableObjects/SubTraining/Moba/Spacing Top")]
public class SpacingTopSO : TrainingParentSO
{
    /// <summary>
    /// Initializer values are only the defaults of a newly created asset; Deserialize replaces
    /// them.
    /// </summary>
    public StandardDefinition trainingDefinition = new StandardDefinition() {trainingDuration = 60};
    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnMistake = -50,
        goldOnSuccess = 10
    };
    public SpacingTopAIDefinition spacingTopAIDefinition = new SpacingTopAIDefinition();
    public PatienceDefinition patienceDefinition = new PatienceDefinition()
    {
        patienceMax = 100,
        patienceDrainPerSecond = 20, 
        patienceRegenerationPerSecond = 10
    };
    /// <summary>
    /// A gold change kept separate from goldOnMistake in goldFeedbackDefinition.
    /// </summary>
    public int patienceGoldMistake = -30;
    public int playerSpeed = 370;
    public int enemySpawnDistanceFromDummy = 800;
    public int playerSpawnDistanceFromDummy = 500;
    public int goldGainedPerSecond = 10;
    public SingleChasingCasterDefinition meleeSingleChasingCaster = new SingleChasingCasterDefinition();
    public SingleChasingCasterDefinition rangedSingleChasingCaster = new SingleChasingCasterDefinition();
    /// <summary>
    /// Field names given to the two enemy definitions before each serializes into the shared nested
    /// dictionary.
    /// </summary>
    private const string MELEE_ENEMY_NAME = "Melee";
    private const string RANGED_ENEMY_NAME = "Ranged";

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        spacingTopAIDefinition.Serialize(fs);
        patienceDefinition.Serialize(fs);
        fs.Add("patienceGoldMistake", patienceGoldMistake);
        fs.Add("playerSpeed", playerSpeed);
        fs.Add("enemySpawnDistanceFromDummy", enemySpawnDistanceFromDummy);
        fs.Add("playerSpawnDistanceFromDummy", playerSpawnDistanceFromDummy);
        fs.Add("goldGainedPerSecond", goldGainedPerSecond);

        // Both enemy definitions write into one nested dictionary stored under "enemies" rather
        // than into fs directly.
        var fsDictEnemiesDefinition = new Dictionary<string, object>();
        meleeSingleChasingCaster.SetFieldName(MELEE_ENEMY_NAME);
        meleeSingleChasingCaster.Serialize(fsDictEnemiesDefinition);
        rangedSingleChasingCaster.SetFieldName(RANGED_ENEMY_NAME);
        rangedSingleChasingCaster.Serialize(fsDictEnemiesDefinition);
        fs.Add("enemies", fsDictEnemiesDefinition);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Each definition is replaced by a fresh instance before reading, so nothing from the
        // asset's current values survives a Deserialize.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);
        spacingTopAIDefinition = new SpacingTopAIDefinition();
        spacingTopAIDefinition.Deserialize(fs);
        patienceDefinition = new PatienceDefinition();
        patienceDefinition.Deserialize(fs);
        patienceGoldMistake = FSConverter.ToInt("patienceGoldMistake", fs, 0, true);
        playerSpeed = FSConverter.ToInt("playerSpeed", fs, 0, true);
        enemySpawnDistanceFromDummy = FSConverter.ToInt("enemySpawnDistanceFromDummy", fs, 0, true);
        playerSpawnDistanceFromDummy = FSConverter.ToInt("playerSpawnDistanceFromDummy", fs, 0, true);
        goldGainedPerSecond = FSConverter.ToInt("goldGainedPerSecond", fs, 0, true);

        meleeSingleChasingCaster = new SingleChasingCasterDefinition();
        rangedSingleChasingCaster = new SingleChasingCasterDefinition();
        // Without an "enemies" entry both casters keep fresh default definitions; each is read
        // only when its own key exists.
        if (!fs.ContainsKey("enemies"))
            return;
        var fsDictEnemiesDefinitions = (Dictionary<string, object>)fs["enemies"];
        if (fsDictEnemiesDefinitions.ContainsKey("enemyMelee"))
            meleeSingleChasingCaster.Deserialize((Dictionary<string, object>)fsDictEnemiesDefinitions["enemyMelee"]);
        if (fsDictEnemiesDefinitions.ContainsKey("enemyRanged"))
            rangedSingleChasingCaster.Deserialize((Dictionary<string, object>)fsDictEnemiesDefinitions["enemyRanged"]);
    }
}
