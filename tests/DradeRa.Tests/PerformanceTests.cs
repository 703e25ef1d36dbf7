// The player's skill evaluation: levels and percentages from survival times, kept in Firestore with its history.
using UnityEngine;

public class PerformanceTests
{
    [Fact]
    public async Task EvaluationGivesSkillLevelsAndIsKeptWithItsRecord()
    {
        PlayerDB.userData = UserData.CreateDefaultUserData(await StandIns.SignInNewAccount());
        UserPerformance performance = PlayerDB.userData.performance;

        performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 300));
        performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 70));
        performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Dodge, 600));
        performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.LastHit, 0));
        performance.FinalizeCurrentEvaluation();

        UserPerformance loaded = new UserPerformance();
        await loaded.LoadEvaluation();
        foreach (UserPerformance p in new[] { performance, loaded })
        {
            // Aim's latest time counts: 70 s lies halfway from level 3 (50 s) to level 4 (90 s).
            Assert.Equal(3, p.GetSkillLevel(TrainingSkillV2.Aim));
            Assert.Equal(28, p.GetSkillStatisticPercentage(TrainingSkillV2.Aim));
            // Dodge: past the last threshold (480 s).
            Assert.Equal(10, p.GetSkillLevel(TrainingSkillV2.Dodge));
            Assert.Equal(100, p.GetSkillStatisticPercentage(TrainingSkillV2.Dodge));
            Assert.Equal(1, p.GetSkillLevel(TrainingSkillV2.LastHit));
            Assert.Equal(0, p.GetSkillStatisticPercentage(TrainingSkillV2.LastHit));
            // Not evaluated.
            Assert.Equal(0, p.GetSkillLevel(TrainingSkillV2.Kiting));
            Assert.Equal(0, p.GetSkillStatisticPercentage(TrainingSkillV2.Kiting));
        }
        PerformanceEvaluationRecord record = Assert.Single(loaded.GetPerformanceEvaluationHistory());
        Assert.True(loaded.HasBeenEvaluatedBefore());
        Assert.Equal(performance.GetCurrentPerformanceId(), record.Evaluation.Id);
        Assert.Equal(Application.version, record.AppVersion);
        Assert.Equal(3, record.Evaluation.GetSkillLevel(TrainingSkillV2.Aim));
    }
}
