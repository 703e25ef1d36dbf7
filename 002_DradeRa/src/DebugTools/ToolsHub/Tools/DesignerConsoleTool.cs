/*
 * Offers the designer console in the tools hub only when the training has a Brain and a
 * TrainingDesignerConsole exists in the scene, then opens that console on request.
 */
using DradeRa.Runtime;
using UnityEngine;

namespace DebugTools.ToolsHub.Tools
{
    [TrainingTool(20)]
    public class DesignerConsoleTool : ITrainingTool
    {
        public string Name => "Designer console";

        public bool IsAvailable(TrainingToolContext context, out string reason)
        {
            if (context.brain == null)
            {
                reason = "This training has no Brain";
                return false;
            }

            // Passing true also finds inactive objects, so a console that is present but disabled
            // still counts as available.
            if (Object.FindObjectOfType<TrainingDesignerConsole>(true) == null)
            {
                reason = "Designer console not present (permission 99 required in builds)";
                return false;
            }

            reason = null;
            return true;
        }

        public void Open(TrainingToolContext context)
        {
            var console = Object.FindObjectOfType<TrainingDesignerConsole>(true);
            console?.Open();
        }
    }
}
