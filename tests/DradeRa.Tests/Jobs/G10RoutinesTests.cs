// The routines' data files as the statistics test reads them (the routine itself is driven through the host: HomeScreenTests).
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
    }
}
