/*
 * Opens the generation target editor for levelled trainings when config editing is enabled,
 * passing it the training parent and the title definition's keys for the training and survival
 * modes.
 */
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(30)]
    public class GenerationTargetTool : ITrainingTool
    {
        public string Name => "Generation target (levels 11+)";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            if (!TrainingConfig.isEditingConfig)
            {
                reason = "Team accounts only";
                return false;
            }

            // The null-conditional access folds a missing trainingData and a missing title into
            // the same "No training loaded" result.
            var title = context.trainingData?.trainingTitle;
            if (title == null)
            {
                reason = "No training loaded";
                return false;
            }

            if (!title.HasLevels)
            {
                // The reason includes the title's Leveling value, so the hub shows which leveling
                // setting blocked the tool.
                reason = "Leveling is " + title.Leveling;
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            var so = context.trainingData.trainingTitle.DefinitionSO;

            DebugTools.GenerationTarget.GenerationTargetEditor.Open(context.trainingParent,
                                                                    so.GetKeyFromMode(TaskModes.TRAINING),
                                                                    so.GetKeyFromMode(TaskModes.SURVIVAL));
        }
    }
}
