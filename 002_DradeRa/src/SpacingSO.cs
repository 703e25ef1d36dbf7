/*
 * Configures the standard spacing drill and gives every field a default. Serialize writes the
 * nested definitions and four plain values into one flat dictionary. Deserialize reads them back
 * by the same keys, so the order of the two methods does not need to match. The manager turns
 * these values into logarithmic wrappers and converts the distances to engine units.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingSO : TrainingParentSO
{
    /// <summary>
    /// The duration is in seconds and sets the length of the standard countdown timer.
    /// </summary>
    public StandardDefinition trainingDefinition = new StandardDefinition()
    {
        trainingDuration = 60
    };

    /// <summary>
    /// goldOnSuccess is paid every second as passive income and is also the score's
    /// gold-per-second. goldOnMistake is applied as its absolute value, so -50 costs 50 per hit.
    /// </summary>
    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnSuccess = 10,
        goldOnMistake = -50
    };

    public PatienceDefinition patienceDefinition = new PatienceDefinition()
    {
        patienceMax = 100,
        patienceDrainPerSecond = 20,
        patienceRegenerationPerSecond = 10
    };

    /// <summary>
    /// This is added to the gold total with its sign, so a negative value is a loss. The default
    /// -30 costs 30 each time the patience bar empties.
    /// </summary>
    public int goldPatienceMistake = -30;

    public SpacingAIDefinition spacingAIDefinition = new SpacingAIDefinition();

    public int playerSpeed = 370;

    public float enemySkillshotCooldown = 2f;

    /// <summary>
    /// This is added to the enemy skillshot range after conversion to engine units, which gives the
    /// radius of the red ring.
    /// </summary>
    public float walkableDistance = 275f;

    /// <summary>
    /// Every definition writes into the same dictionary with Add, which throws on a repeated key.
    /// So the definitions' keys and these four names must all differ.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        spacingAIDefinition.Serialize(fs);
        patienceDefinition.Serialize(fs);

        fs.Add(nameof(goldPatienceMistake), goldPatienceMistake);
        fs.Add(nameof(playerSpeed), playerSpeed);
        fs.Add(nameof(enemySkillshotCooldown), enemySkillshotCooldown);
        fs.Add(nameof(walkableDistance), walkableDistance);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // Each definition is created fresh before it is read, so no value carries over from the
        // inspector defaults or from an earlier load.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        
        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);

        patienceDefinition = new PatienceDefinition();
        patienceDefinition.Deserialize(fs);
        
        spacingAIDefinition = new SpacingAIDefinition();
        spacingAIDefinition.Deserialize(fs);

        goldPatienceMistake = FSConverter.ToInt(nameof(goldPatienceMistake), fs);
        playerSpeed = FSConverter.ToInt(nameof(playerSpeed), fs);
        enemySkillshotCooldown = FSConverter.ToFloat(nameof(enemySkillshotCooldown), fs);
        walkableDistance = FSConverter.ToFloat(nameof(walkableDistance), fs);
    }
}
