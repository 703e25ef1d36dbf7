/*
 * Opens the level debug panel for the running training when TrainingProgression permits forcing
 * levels and accepts the training data.
 */
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(50)]
    public class LevelDebugTool : ITrainingTool
    {
        public string Name => "Level debug";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            if (!TrainingProgression.CanForceLevels)
            {
                reason = "Dev builds or permission 99";
                return false;
            }

            // Both values are checked because AppliesTo is called with the data next and the panel
            // receives both.
            if (context.trainingParent == null || context.trainingData == null)
            {
                reason = "No training running";
                return false;
            }

            if (!TrainingProgression.AppliesTo(context.trainingData))
            {
                reason = "Levelled trainings only";
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            // Relies on IsAvailable having confirmed that parent and data are non-null.
            DebugTools.LevelDebug.LevelDebugPanel.Open(context.trainingParent, context.trainingData);
        }
    }
}
