/*
 * Holds the tunable settings of a survival spacing training and moves them to and from a flat
 * string-keyed dictionary. Serialize lets the base class write first, then each nested definition,
 * then the named values, and Deserialize reads them back in the same order. The field initializers
 * supply defaults such as three lives, -50 gold per mistake and -30 gold per patience mistake.
 */
using System.Collections.Generic;

public class SpacingSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition = new SurvivalDefinition()
    {
        lives = 3
    };

    public SpacingAIProgressionDefinition spacingAIProgressionDefinition = new SpacingAIProgressionDefinition();
    public GoldFeedbackDefinition goldFeedbackDefinition = new GoldFeedbackDefinition()
    {
        goldOnSuccess = 10,
        goldOnMistake = -50,
    };

    public PatienceProgressionDefinition patienceProgressionDefinition = new PatienceProgressionDefinition()
    {
        patienceMax = 100,
        patienceDrainPerSecond = new FloatLogaritmic(20),
        patienceRegenerationPerSecond = new FloatLogaritmic(10)
    };
    public int goldPatienceMistake = -30;

    public FloatLogaritmic enemySkillshotCooldown = new FloatLogaritmic(2);

    public IntLogaritmic playerSpeed = new IntLogaritmic(370);

    public FloatLogaritmic walkableDistance = new FloatLogaritmic(500, -0.1f, 0);
    /// <summary>
    /// Every part writes into the same dictionary, so keys must be unique across all of them.
    /// Dictionary.Add throws ArgumentException if "goldPatienceMistake" is already present.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        spacingAIProgressionDefinition.Serialize(fs);
        goldFeedbackDefinition.Serialize(fs);
        patienceProgressionDefinition.Serialize(fs);

        fs.Add("goldPatienceMistake", goldPatienceMistake);

        enemySkillshotCooldown.Serialize("enemySkillshotCooldown", fs);
        playerSpeed.Serialize("playerSpeed", fs);
        walkableDistance.Serialize("walkableDistance", fs);
    }

    /// <summary>
    /// Each nested definition is replaced by a fresh instance before it reads from fs, so the
    /// object-initializer values above, such as lives = 3, are not applied here. The key strings
    /// must match those written by Serialize.
    /// </summary>
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        spacingAIProgressionDefinition = new SpacingAIProgressionDefinition();
        spacingAIProgressionDefinition.Deserialize(fs);

        goldFeedbackDefinition = new GoldFeedbackDefinition();
        goldFeedbackDefinition.Deserialize(fs);

        patienceProgressionDefinition = new PatienceProgressionDefinition();
        patienceProgressionDefinition.Deserialize(fs);
        goldPatienceMistake = FSConverter.ToInt("goldPatienceMistake", fs);

        enemySkillshotCooldown = new FloatLogaritmic("enemySkillshotCooldown", fs);
        playerSpeed = new IntLogaritmic("playerSpeed", fs);
        walkableDistance = new FloatLogaritmic("walkableDistance", fs);
    }
}
