/*
 * Diagnostic module that exercises the framework's injection, publishing, watching and event
 * features and logs what it sees. Brain values are injected into its serialized fields during
 * Initialize and exposed through read-only properties. The two watch-key fields are read when base
 * OnTrainingStart sets up watchers, so each watch method logs updates to whichever blackboard key
 * its field names. Tick works on Time.frameCount: at fixed frame intervals it logs, raises the
 * OnTestTick event, increments the progression counter and toggles otherPublish.
 */
using DradeRa.Modules;
using UnityEngine;
using System;

namespace DradeRa
{
    [CreateAssetMenu(menuName = "Training/Training Module/Create TestTModule", fileName = "TestTModule")]
    [ModuleInfo("Testing", "Test Module", description: "Test module for verifying features.")]
    public class TestTModule : TrainingModule
    {
        [BrainValue("Training Duration")][SerializeField] private int trainingDuration = 60;
        [SerializeField][BrainValue("Minion Health")] private int minionHealth = 100;
        [SerializeField][BrainValue("Waves Frequency")] private float wavesFrequency = 5f;
        [BrainValue("Lives")][SerializeField] private int lives = 3;
        [BrainValue("Champion Extra Damage")][SerializeField] private int championExtraDamage;
        [BrainValue("Player Extra Attack Speed %")][SerializeField] private float playerExtraAttackSpeedPercentage;
        public int ChampionExtraDamage => championExtraDamage;
        public float PlayerExtraAttackSpeedPercentage => playerExtraAttackSpeedPercentage;
        /// <summary>
        /// Starts as published and is flipped between published and updated! by Tick.
        /// </summary>
        [BlackboardPublish("otherPublish")][SerializeField] private string otherPublish = "published";

        [BrainValue("Initialize Message")][SerializeField] private string spawnMessage = "Default Spawn Message";
        [BrainValue("Tick Message")][SerializeField] private string tickMessage = "Default Tick Message";

        [SerializeField][BrainValue("Tick Message")] private string listenValue = "Default Tick Message";

        // Statistic bar 
        [SerializeField][BlackboardPublish("Minion Progression Count")] private float minionProgressionCount;

        public int TrainingDuration => trainingDuration;
        [SerializeField][BrainValue("Stop Seconds")] private int stopSeconds;
        public int StopSeconds => stopSeconds;
        public int MinionHealth => minionHealth;
        public float WavesFrequency => wavesFrequency;
        public int Lives => lives;
        public float MinionProgressionCount => minionProgressionCount;
        public string SpawnMessage => spawnMessage;
        public string TickMessage => tickMessage;

        // CASCADING SUPPORT: Instance callbacks (no UnityEvent needed!)
        [BlackboardEvent("OnTestTick")]
        private Action OnTestTick;

        /// <summary>
        /// Holds a blackboard key name, not a value; if left empty, no watch is set up and a
        /// warning is logged at training start.
        /// </summary>
        [SerializeField] [BlackboardKey]
        [BrainValue("Watch Key")]
        private string _watchKey = "";

        [SerializeField][BlackboardKey]
        [BrainValue("Watch Key 2")]
        private string _watchKey2 = "";

        [BlackboardWatch("_watchKey")]
        void OnWatchKeyUpdated(object value)
        {
            Debug.Log($"[TestTModule] '{_watchKey}' => {value}");
        }

        [BlackboardWatch("_watchKey2")]
        void OnWatchKey2Updated(object value)
        {
            Debug.Log($"[TestTModule] '{_watchKey2}' => {value}");
        }

        // Auto-subscribed by EventSubscriber during Initialize
        [BlackboardEvent("OnTestTick")]
        private void HandleTestTick()
        {
            Debug.Log($"[TestTModule] EVENT RECEIVED: OnTestTick! (Frame: {Time.frameCount})");
        }

        // Test [BrainValue] auto-injection
        public override void Initialize(DradeRa brain, DradeRaRunner runner, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            base.Initialize(brain, runner, moduleIndex, contextPath, fieldNamePrefix);
            Debug.Log($"[TestTModule {moduleIndex}] Initialized");
        }

        public override void OnTrainingStart()
        {
            // Logged before base runs, so it shows the keys the watchers are about to subscribe
            // with.
            Debug.Log($"[TestTModule] OnTrainingStart — _watchKey='{_watchKey}' _watchKey2='{_watchKey2}'");
            // SetupBlackboardWatchers() runs inside base — strategies start after the watcher is live
            base.OnTrainingStart();
        }

        public override void Tick(float dt)
        {
            // Frame intervals used in this method: every 60th frame logs, every 180th raises the
            // event, every 120th advances the counter and every 300th toggles the string. Frame
            // 360 meets the first three checks but not the last.
            if (Time.frameCount % 60 == 0)
                Debug.Log("[TestTModule] Tick - " + listenValue);

            if (Time.frameCount % 180 == 0)
            {
                Debug.Log("[TestTModule] Triggering Event: OnTestTick...");
                // Invokes the event field; HandleTestTick is bound to the same event name and logs
                // that it received it.
                OnTestTick?.Invoke();
            }

            // Statistic bar 
            if (Time.frameCount % 120 == 0)
            {
                minionProgressionCount += 1;
                // Publish resolves the field by this name, so the value goes to the Minion
                // Progression Count key unless a per-instance override changes that key or turns
                // publishing off.
                Publish("minionProgressionCount", minionProgressionCount);
            }

            if (Time.frameCount % 300 == 0)
            {
                otherPublish = (otherPublish == "published") ? "updated!" : "published";
                Publish("otherPublish", otherPublish);
            }
        }
    }
}
