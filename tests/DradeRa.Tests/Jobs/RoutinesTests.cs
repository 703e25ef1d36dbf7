// Routines: the configuration, the evaluation and its first training run from the host's home screen (HomeScreenTests);
// here, the weekly routine that a finished evaluation gives is made from the shipped structure and reinforcement-day files.
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class RoutinesTests
    {
        internal static void RoutineAssets()
        {
            TrainingDefinitions();
            var skills = ScriptableObject.CreateInstance<SkillsByRoleSO>();
            JsonUtility.FromJsonOverwrite("{\"skillsByRole\":[{\"Role\":" + (int)Role.Mid + ",\"skills\":" + (int)(TrainingSkillFlags.Aim | TrainingSkillFlags.Dodge) + "}]}", skills);
            var tasks = ScriptableObject.CreateInstance<TasksForSkillEvaluation>();
            JsonUtility.FromJsonOverwrite("{\"_skillsEvaluationTasks\":[{\"skill\":" + (int)TrainingSkillV2.Aim + ",\"TrainingKey\":" + (int)TrainingKey.WU0 + "}]}", tasks);
            FactoryAsset("SkillsByRole", skills);
            FactoryAsset("TasksForSkillEvaluation", tasks);
            FactoryAsset("RankToLevelSO", GameData<RankToLevelConverterSO>("RankToLevelSO"));
            typeof(SkillsByRole).GetField("_skillsByRoleData", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        [Fact]
        public void WeeklyRoutineIsMadeFromTheShippedDataFiles()
        {
            StartSignedIn();
            RoutineAssets();
            FactoryAsset("RoutineStructureMedium", GameData<DailyRoutineStructure>("RoutineStructureMedium"));
            FactoryAsset("CommitmentToReinforcementDays", GameData<CommitmentToReinforcementDaysSO>("CommitmentToReinforcementDays"));

            // Mid's evaluated skill (Aim) gets a day, the Medium commitment its reinforcement days (1 to 3, no spread
            // between skills: 1), and the free-play day closes the week.
            var config = new WeeklyRoutineUserConfig(ERoutineCommitment.Medium, Role.Mid, LeagueRank.Gold, true);
            WeeklyRoutine weekly = WeeklyRoutineGenerator.GenerateWeeklyRoutine(config);

            Assert.NotNull(weekly);
            Assert.Equal(3, weekly.GetRoutines().Count);
            Assert.All(weekly.GetRoutines(), day => Assert.NotEmpty(day.GetRoutineList()));
        }
    }
}
