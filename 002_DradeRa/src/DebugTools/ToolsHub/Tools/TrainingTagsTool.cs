/*
 * Opens the training tags panel only when config editing is enabled and the build is a development
 * build.
 */
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(40)]
    public class TrainingTagsTool : ITrainingTool
    {
        public string Name => "Training tags";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            if (!TrainingConfig.isEditingConfig)
            {
                reason = "Team accounts only";
                return false;
            }

            if (!VersionUtilities.IsDevelopmentBuild())
            {
                reason = "Dev builds only";
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            // No check here requires a running training, so trainingParent may be null when this
            // panel opens.
            DebugTools.Tags.TrainingTagsPanel.Open(context.trainingParent);
        }
    }
}
