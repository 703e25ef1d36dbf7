/*
 * Survival counterpart of the Spacing Top settings asset, starting with 3 lives. Most tunables are
 * progression types (FloatLogaritmic, IntLogaritmic and the progression definitions) rather than
 * plain numbers, while spawn distances and gold per second stay fixed ints. Serialize and
 * Deserialize follow the same layout as the standard asset, including the nested "enemies"
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the parameters for the Spacing Top survival sub-training.
/// </summary>
[CreateAssetMenu(fileName = "NewSpacingTopSurvivalSO", menuName = "ScriptableObjects/SubTraining/Moba/Spacing Top Survival")]
public class SpacingTopSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition = new SurvivalDefinition() {lives = 3};
    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnMistake = -50,
        goldOnSuccess = 10
    };
    
    public SpacingTopProgressionAIDefinition spacingTopAIDefinition = new SpacingTopProgressionAIDefinition();
    /// <summary>
    /// The patience maximum is a plain 100, while drain and regeneration are progression values
    /// built from 20 and 10.
    /// </summary>
    public PatienceProgressionDefinition patienceProgressionDefinition = new PatienceProgressionDefinition()
    {
        patienceMax = 100,
        patienceDrainPerSecond = new FloatLogaritmic(20),
        patienceRegenerationPerSecond = new FloatLogaritmic(10)
    };
    /// <summary>
    /// Progression values serialize themselves using the key passed in, unlike the plain ints added
    /// straight to fs.
    /// </summary>
    public IntLogaritmic patienceGoldMistake = new IntLogaritmic(-30);
    public IntLogaritmic playerSpeed = new IntLogaritmic(370);
    /// <summary>
    /// Default spawn distances differ from the standard asset's 800 and 500.
    /// </summary>
    public int enemySpawnDistanceFromDummy = 615;
    public int playerSpawnDistanceFromDummy = 700;
    public int goldGainedPerSecond = 10;
    public SingleChasingCasterLogaritmicDefinition meleeSingleChasingCaster = new SingleChasingCasterLogaritmicDefinition();
    public SingleChasingCasterLogaritmicDefinition rangedSingleChasingCaster = new SingleChasingCasterLogaritmicDefinition();
    private const string MELEE_ENEMY_NAME = "Melee";
    private const string RANGED_ENEMY_NAME = "Ranged";

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        spacingTopAIDefinition.Serialize(fs);
        patienceProgressionDefinition.Serialize(fs);
        patienceGoldMistake.Serialize("patienceGoldMistake", fs);
        playerSpeed.Serialize("playerSpeed", fs);
        fs.Add("enemySpawnDistanceFromDummy", enemySpawnDistanceFromDummy);
        fs.Add("playerSpawnDistanceFromDummy", playerSpawnDistanceFromDummy);
        fs.Add("goldGainedPerSecond", goldGainedPerSecond);

        var fsDictEnemiesDefinition = new Dictionary<string, object>();
        // Each definition gets its field name before writing into the shared nested dictionary.
        meleeSingleChasingCaster.SetFieldName(MELEE_ENEMY_NAME);
        meleeSingleChasingCaster.Serialize(fsDictEnemiesDefinition);
        rangedSingleChasingCaster.SetFieldName(RANGED_ENEMY_NAME);
        rangedSingleChasingCaster.Serialize(fsDictEnemiesDefinition);
        fs.Add("enemies", fsDictEnemiesDefinition);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Fresh instances replace every definition before reading, so no value from the asset's
        // previous state carries over.
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);
        spacingTopAIDefinition = new SpacingTopProgressionAIDefinition();
        spacingTopAIDefinition.Deserialize(fs);
        patienceProgressionDefinition = new PatienceProgressionDefinition();
        patienceProgressionDefinition.Deserialize(fs);
        // Progression values are rebuilt from their keys through the constructor; read order
        // doesn't matter, since every value is looked up by key.
        playerSpeed = new IntLogaritmic("playerSpeed", fs);
        patienceGoldMistake = new IntLogaritmic("patienceGoldMistake", fs);
        enemySpawnDistanceFromDummy = FSConverter.ToInt("enemySpawnDistanceFromDummy", fs, 0, true);
        playerSpawnDistanceFromDummy = FSConverter.ToInt("playerSpawnDistanceFromDummy", fs, 0, true);
        goldGainedPerSecond = FSConverter.ToInt("goldGainedPerSecond", fs, 0, true);

        meleeSingleChasingCaster = new SingleChasingCasterLogaritmicDefinition();
        rangedSingleChasingCaster = new SingleChasingCasterLogaritmicDefinition();
        // A missing "enemies" entry leaves both casters as fresh defaults; each is read only when
        // its own key exists.
        if (!fs.ContainsKey("enemies"))
            return;
        var fsDictEnemiesDefinitions = (Dictionary<string, object>)fs["enemies"];
        if (fsDictEnemiesDefinitions.ContainsKey("enemyMelee"))
            meleeSingleChasingCaster.Deserialize((Dictionary<string, object>)fsDictEnemiesDefinitions["enemyMelee"]);
        if (fsDictEnemiesDefinitions.ContainsKey("enemyRanged"))
            rangedSingleChasingCaster.Deserialize((Dictionary<string, object>)fsDictEnemiesDefinitions["enemyRanged"]);
    }
}
