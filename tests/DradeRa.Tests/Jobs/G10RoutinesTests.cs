// G10 routines: the tailored routine starts at its configuration; once the player's role, rank and commitment are set,
// the evaluation routine of the role's skills is made, saved, and found again at the next sign-in.
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G10RoutinesTests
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
        public void ConfiguredPlayerGetsAnEvaluationRoutineKeptAcrossSignIns()
        {
            StartSignedIn();
            RoutineAssets();
            Wait(TailoredRoutineManager.Initialize());
            Assert.Equal(TailoredRoutineManager.Status.ConfigurationPending, TailoredRoutineManager.CurrentStatus);

            PlayerDB.userData.weeklyRoutineUserConfig = new WeeklyRoutineUserConfig(ERoutineCommitment.Medium, Role.Mid, LeagueRank.Gold, true);
            Assert.True(Wait(PlayerDB.SaveUserData()));
            TailoredRoutineManager.SetWeeklyRoutineConfiguration(PlayerDB.userData.weeklyRoutineUserConfig);
            FrameLoop.Tick(0.02f);
            Assert.Equal("EvaluationPending", Doc("v3_WeeklyRoutines/" + PlayerDB.PLAYER_KEY)["status"]);

            Wait(PlayerDB.LoadUserData());
            Wait(TailoredRoutineManager.Initialize());
            Assert.Equal(TailoredRoutineManager.Status.EvaluationPending, TailoredRoutineManager.CurrentStatus);
            var items = TailoredRoutineManager.EvaluationRoutine.GetRoutineList();
            Assert.Equal(new[] { TrainingKey.WU0, TrainingKey.WU0_SURVIVAL }, items.Select(i => i.GetTrainingKey));
            Assert.False(TailoredRoutineManager.EvaluationRoutine.IsRoutineCompleted());
        }
    }
}
