/*
 * Counts mistakes and passes each one on. Starting a run installs a fresh mistake handler on the
 * training parent, adding an audio response and a red-screen response when their flags are set.
 * Each trigger event then raises the count and publishes it. It also fires OnMistake on the
 * blackboard, where the lives tracker listens, and tells the parent to run its mistake event.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Mistake Module", fileName = "MistakeTModule")]
    [ModuleInfo("Scoring & Rules", "Mistake", "Triggers a mistake when any configured blackboard event fires. Wire multiple trigger events via comma-separated keys in the override.")]
    public class MistakeTModule : LogicTModule
    {
        [BlackboardPublish("MistakeCount")]
        private int _mistakeCount;

        [BrainValue("AudioResponse")] public bool AudioResponse = false;
        [BrainValue("RedScreen")] public bool RedScreen = false;
        [BrainValue("PlayerHealthPointsResponse")] public bool PlayerHealthPointsResponse = false;
        [BrainValue("LifeHUDResponse")] public bool LifeHUDResponse = false;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _mistakeCount = 0;
            // A new handler per run drops responses added in an earlier run, so they do not stack.
            BrainRunner.Parent.MistakeHandler = new MistakeHandler(BrainRunner.Parent);

            if (AudioResponse)
                BrainRunner?.Parent.MistakeHandler.AddResponse(new AudioResponse(1));
            
            if (RedScreen)
                BrainRunner?.Parent.MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        }

        [BlackboardEvent("On Mistake Trigger")]
        public void HandleMistake()
        {
            _mistakeCount++;
            Publish("MistakeCount", _mistakeCount);
            
            Blackboard?.TriggerEvent("OnMistake");
            BrainRunner?.Parent?.TriggerMistakeEvent();
        }
    }
}
