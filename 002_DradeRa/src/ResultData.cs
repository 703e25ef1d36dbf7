/*
 * Base for a training result. It stores shared metadata and score, writes it to and reads it from
 * a string-keyed dictionary, and computes XP. Subclasses supply initialization, score calculation
 * and statistics lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ResultData : IFSSerializable, IResult
{
    public TrainingTitle trainingTitle = new TrainingTitle();

    /// <summary>
    /// Kept as Unix seconds, so Timestamp drops sub-second precision and comes back with a zero
    /// offset.
    /// </summary>
    private long _timestamp;
    public string appVersion;
    public string levelingVersion;
    public string levelingVersionPrefix;
    public bool isPremium;
    public string movementSystem;
    public int level;
    public int trainingTime;
    public int score;
    public LeaderBoardEntry previousBest;
    public int previousBestScore = -1;
    public TrainingSource trainingSource;

    private string trainingResultID = "";

    public abstract void InitializeValues();
    public abstract void CalculateScore();
    public abstract StatisticsLists GetStatisticsList();

    public DateTimeOffset Timestamp { get => DateTimeOffset.FromUnixTimeSeconds(_timestamp); set => _timestamp = value.ToUnixTimeSeconds(); }

    /// <summary>
    /// A 32-hex-digit GUID is created the first time the ID is read and then reused. Deserialize
    /// sets the field directly, so a loaded ID is kept.
    /// </summary>
    public string TrainingResultID
    {
        get
        {
            if (string.IsNullOrEmpty(trainingResultID))
            {
                trainingResultID = Guid.NewGuid().ToString("N");
                Debug.Log($"Creating Result ID: {trainingResultID} | For training: {trainingTitle.trainingKey}");
            }

            return trainingResultID;
        }
        private set => trainingResultID = value;
    }
    
    /// <summary>
    /// The "training" entry stores the enum value and "trainingKey" stores its name. isPremium is
    /// taken from the current subscription state, not from the field.
    /// </summary>
    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("timestamp", Timestamp.ToUnixTimeSeconds());
        fs.Add("appVersion", EasingUtil.GetVersion());
        fs.Add("levelingVersion", FirestoreTrainingsCollections.TRAININGS_COLLECTION_VERSION);
        fs.Add("levelingVersionPrefix", FirestoreTrainingsCollections.TRAININGS_COLLECTION_PREFIX);
        
        fs.Add("trainingResultID", TrainingResultID);
        fs.Add("training", trainingTitle.trainingKey);
        fs.Add("trainingKey", trainingTitle.trainingKey.ToString());  
        fs.Add("skill", trainingTitle.trainingSkill.ToString());
        fs.Add("task", trainingTitle.trainingTaskV2.ToString());
        fs.Add("dayKey", ResultsDateUtil.ToDayKey(Timestamp));
        fs.Add("trainingSource", trainingSource.ToString());
        fs.Add("isPremium", SubscriptionHandler.HasValidSubscription());
        fs.Add("movementSystem", movementSystem);
        fs.Add("level", level);
        fs.Add("trainingTime", trainingTime);
        fs.Add("score", score);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        Timestamp = DateTimeOffset.FromUnixTimeSeconds(FSConverter.ToLong("timestamp", fs, 0, true));
        appVersion = FSConverter.ToString("version", fs, "", true);
        levelingVersion = FSConverter.ToString("levelingVersion", fs, "", true);
        levelingVersionPrefix = FSConverter.ToString("levelingVersionPrefix", fs, "", true);
        
        isPremium = FSConverter.ToBool("isPremium", fs, false, true);
        trainingResultID = FSConverter.ToString("trainingResultID", fs, "", true);
        // The title is rebuilt from the integer stored under "training".
        trainingTitle = new TrainingTitle((TrainingKey)FSConverter.ToInt("training", fs, 0, true));
        movementSystem = FSConverter.ToString("movementSystem", fs, "", false) ?? "Mouse";    // Set mouse if isn't contemplated (backward compatibility)
        level = FSConverter.ToInt("level", fs, 0, true);
        trainingTime= FSConverter.ToInt("trainingTime", fs, 0, true);
        score = FSConverter.ToInt("score", fs, 0, true);
        trainingSource = FSConverter.ToEnum("trainingSource", fs, TrainingSource.UserSelected, true);
    }

    /// <summary>
    /// Returns the XP earned: none for tests, trainings without a valid key or survivals, otherwise a fixed amount when the score is greater than zero.
    /// </summary>
    /// <returns>XP value</returns>
    public virtual int GetXpValue()
    {
        if (trainingTitle.trainingTask == TrainingTask.Test ||
            trainingTitle.trainingKey == TrainingKey._MAX)
        {
            Debug.LogError($">>> ResultData: Training is test or doesn't have a valid key!");
            return 0;
        }
        
        var exp = 0;

        // Survival trainings and non-positive scores earn nothing here. Any other valid training
        // with a positive score earns 50.
        if (!EasingUtil.IsSurvival(trainingTitle.trainingKey) && score > 0)
            exp = 50;

        return Mathf.Clamp(exp, 0, int.MaxValue);
    }

    /// <summary>
    /// Each full pack of 10 points earns 10 times a multiplier that grows by one per pack, and
    /// leftover points use the next multiplier. For example, score 25 gives 10×1 + 10×2 + 5×3 = 45.
    /// A negative score skips the loop, and C#'s signed remainder yields that negative value.
    /// </summary>
    public virtual int GetSurvivalXP()
    {
        var exp = 0;
        var nPoints = 1;
        var singlePtXp = 10; // Default XP value per point inside a survival training (if it is a survival)
        var addExpPerPack = 1;
        var pointsPacks = score / singlePtXp; // Points divided by packs of points

        for (var i = 0; i < pointsPacks; i++)
        {
            exp += nPoints * singlePtXp;
            nPoints += addExpPerPack;
        }

        var remainingExp = score % singlePtXp;
        exp += remainingExp * nPoints;

        return exp;
    }
}
