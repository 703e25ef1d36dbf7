/*
 * Offers the ConsoleManager console only for trainings without a Brain, the reverse of the
 * designer console rule, and only when a level SO is loaded and a ConsoleManager exists in the
 * scene.
 */
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(10)]
    public class LegacyConsoleTool : ITrainingTool
    {
        public string Name => "Legacy value console";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            if (context.brain != null)
            {
                reason = "Brain training, use the Designer console";
                return false;
            }

            if (context.trainingData?.levelSO == null)
            {
                reason = "No level configuration loaded";
                return false;
            }

            // Passing true includes inactive objects, so a disabled console still qualifies.
            if (Object.FindObjectOfType<ConsoleManager>(true) == null)
            {
                reason = "No legacy console in this training";
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            var console = Object.FindObjectOfType<ConsoleManager>(true);
            // The null-conditional call does nothing if no console is found at this point.
            console?.Open();
        }
    }
}
