/*
 * An achievement with several levels wraps a Challenge, and each level supplies a difficulty and
 * the parameter data the challenge checks against. Claiming the reward pays XP for the current
 * level, moves levelId on and loads the next level's data. The state is stored in a flat
 * dictionary that holds levelId plus progressData0, progressData1 and so on, and it is read back
 * the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementLevel
{
    public readonly int difficulty;
    public readonly object[] data;

    public AchievementLevel(int difficulty, params object[] data)
    {
        this.difficulty = difficulty;
        this.data = data;
    }
}

public class Achievement : ChallengeClass
{
    public int levelId = 0;

    private readonly AchievementLevel[] _levels;

    /// <summary>
    /// levels must hold at least one entry, because the challenge starts on level 0's data.
    /// </summary>
    public Achievement(Challenge challenge, AchievementLevel[] levels)
    {
        challenge.data = levels[0].data;
        Challenge = challenge;
        _levels = levels;
    }

    private int Xp()
    {
        // The index is clamped, so a finished achievement (levelId past the end) is still priced
        // at its last level. For example, difficulty 2 gives 150 * 2^2 = 600 XP.
        int lvlId = levelId < _levels.Length ? levelId : _levels.Length - 1;
        return 150 * (int)Math.Pow(2, _levels[lvlId].difficulty);
    }

    public int LevelsCount()
    {
        return _levels.Length;
    }

    public override bool UpdateProgress(ChallengeActivator activator, object data)
    {
        return Challenge.UpdateProgress(activator, data);
    }

    public override void SetProgressData(Dictionary<string, object> fs)
    {
        levelId = FSConverter.ToInt("levelId", fs, 0);

        // Every key other than levelId is taken to be progressData{i}. With the keys levelId,
        // progressData0 and progressData1, count is 2. progressData must already hold at least
        // that many items, because the list indexer does not add any.
        var count = fs.Count - 1;
        for (int i = 0; i < count; i++)
        {
            Challenge.progressData[i] = fs[$"progressData{i}"];
        }

        if (levelId < _levels.Length)
        {
            Challenge.data = _levels[levelId].data;
            Challenge.CalculateProgress();
            IsClaimedReward = false;
        }
        else
        {
            // A levelId past the last level means every level is done. The last level's data is
            // kept, progress is forced to 100 and the reward counts as claimed.
            Challenge.data = _levels[_levels.Length - 1].data;
            Challenge.progress = 100;
            IsClaimedReward = true;
        }
    }

    public override ChallengeFsStruct ChallengeFsStruct()
    {
        var fsStruct = new ChallengeFsStruct
        {
            key = Challenge.key,
            subCollection = "Achievements",
            fs = new Dictionary<string, object>()
            {
            { "levelId", levelId }
            }
        };

        var count = Challenge.progressData.Count;
        for (int i = 0; i < count; i++)
        {
            fsStruct.fs.Add($"progressData{i}", Challenge.progressData[i]);
        }

        return fsStruct;
    }

    public override Reward GetReward()
    {
        return new Reward(RewardType.Xp, Xp());
    }

    public override bool ClaimReward(Reward reward)
    {
        // XP is paid for the level being claimed, before levelId moves on. If that was the last
        // level, IsClaimedReward stays true.
        IsClaimedReward = true;
        PlayerDB.AddXp(Xp());

        levelId++;
        if (levelId < _levels.Length)
        {
            Challenge.data = _levels[levelId].data;
            Challenge.CalculateProgress();
            IsClaimedReward = false;
        }
        else
        {
            Challenge.data = _levels[_levels.Length - 1].data;
        }

        PlayerDB.SaveClaimChallenge(this);

        return true;
    }
}
