/*
 * Exposes an immediate forced end of the running training, allowed only when the player's
 * permission is exactly 99 and a training parent exists.
 */
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(90)]
    public class EndTrainingTool : ITrainingTool
    {
        public string Name => "End training now";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            // A missing userData counts as lacking permission, so this check never dereferences
            // null.
            if (PlayerDB.userData == null || PlayerDB.userData.permission != 99)
            {
                reason = "Permission 99 required";
                return false;
            }

            if (context.trainingParent == null)
            {
                reason = "No training running";
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            // One-shot: the action is the tool.
            context.trainingParent.ForceEndTraining();
        }
    }
}
