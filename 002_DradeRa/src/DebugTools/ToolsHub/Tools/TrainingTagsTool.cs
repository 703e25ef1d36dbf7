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

            // Past the account check this always returns false, so Open is never reached from the
            // hub.
            reason = "Dev builds only";
            return false;
        }

        public void Open(TrainingToolContext context)
        {
            DebugTools.Tags.TrainingTagsPanel.Open(context.trainingParent);
        }
    }
}
