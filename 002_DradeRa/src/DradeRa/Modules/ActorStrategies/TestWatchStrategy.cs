/*
 * Logs each time Initialize, Apply or the blackboard watch on _watchKey runs, so the console shows
 * whether the key was bound and whether the watch callback is reached.
 */
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Test strategy — does nothing but watch a blackboard key via
    /// [BlackboardWatch] to verify the watch pipeline is firing.
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Actor Strategies/Test Watch Strategy", fileName = "TestWatchStrategy")]
    public class TestWatchStrategy : ActorSetupStrategy
    {
        [SerializeField, BlackboardKey, BrainValue("Watch Key")]
        string _watchKey = "";

        [BlackboardWatch("_watchKey")]
        void OnWatchedValueChanged(object value)
        {
            Debug.Log($"[TestWatchStrategy] WATCH FIRED: '{_watchKey}' => {value}");
        }

        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Debug.Log($"[TestWatchStrategy] Apply called on {actorInstance.name}, watching '{_watchKey}'");
        }

        public override void Initialize(TrainingModule context)
        {
            // The null-conditional check prints NULL, instead of throwing, when either the context
            // or its blackboard is missing.
            Debug.Log($"[TestWatchStrategy] Initialize called — _watchKey='{_watchKey}' blackboard={(context?.Blackboard != null ? "OK" : "NULL")}");
            // Logging first records the state before the base class does its own setup.
            base.Initialize(context);
        }
    }
}
