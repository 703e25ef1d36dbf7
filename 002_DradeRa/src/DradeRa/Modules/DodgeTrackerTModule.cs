/*
 * Keeps dodge statistics for a run from two blackboard events. A miss extends the combo and may
 * raise the best combo. A hit first records the dodge timer as the longest dodge streak if it beat
 * the record, then resets the combo and the timer. Tick adds frame time to the timer between
 * events. The end of the run records the streak still running, capped at the configured duration.
 * Each change goes out through Publish, and GetDebugInfo formats the four counters for display.
 */
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Dodge Tracker", fileName = "DodgeTrackerTModule")]
    [ModuleInfo("Scoring & Rules", "Dodge Tracker", "Tracks dodges and hits from chasing caster enemies. Manages combo, max dodge time, and publishes them to the blackboard.")]
    public class DodgeTrackerTModule : LogicTModule
    {
        /// <summary>
        /// Only read when the run ends: with 75 seconds since the last hit and a value of 60, the
        /// candidate streak is 60, not 75.
        /// </summary>
        [Tooltip("Training duration in seconds — used to clamp MaxDodgeTime at end. Match this to your TimerTModule duration.")]
        [BrainValue("Training Duration")] public float trainingDuration = 60f;

        [BlackboardPublish("CurrentCombo")] private int   _currentCombo;
        [BlackboardPublish("MaxCombo")]     private int   _maxCombo;
        [BlackboardPublish("MaxDodgeTime")] private float _maxDodgeTime;
        [BlackboardPublish("TimeSinceLastDodge")] private float _timeSinceLastDodge;

        // ── Lifecycle ─────────────────────────────────────────────

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            // All four counters are zeroed and republished so values from an earlier run do not
            // carry into this one.
            _currentCombo        = 0;
            _maxCombo            = 0;
            _maxDodgeTime        = 0f;
            _timeSinceLastDodge  = 0f;

            Publish("_currentCombo", _currentCombo);
            Publish("_maxCombo", _maxCombo);
            Publish("_maxDodgeTime", _maxDodgeTime);
            Publish("_timeSinceLastDodge", _timeSinceLastDodge);
        }

        // ── Per-frame tick ────────────────────────────────────────

        public override void Tick(float dt)
        {
            _timeSinceLastDodge += dt;
        }

        public override void OnTrainingEnd()
        {
            // The streak that lasted until the end never met a hit, so it is recorded here instead
            // of in OnHit.
            float sinceLastDodge = Mathf.Min(_timeSinceLastDodge, trainingDuration);
            
            if (sinceLastDodge > _maxDodgeTime)
            {
                _maxDodgeTime = sinceLastDodge;
                Publish("_maxDodgeTime", _maxDodgeTime);
            }

            base.OnTrainingEnd();
        }

        // ── Event Handlers ────────────────────────────────────────

        [BlackboardEvent("OnEnemyAbilityHit")]
        public void OnHit()
        {
            if (_timeSinceLastDodge > _maxDodgeTime)
            {
                _maxDodgeTime = _timeSinceLastDodge;
                Publish("_maxDodgeTime", _maxDodgeTime);
            }

            // Reset only after the record check, so the finished streak is measured before it is
            // lost.
            _timeSinceLastDodge = 0f;
            _currentCombo       = 0;

            Publish("_timeSinceLastDodge", _timeSinceLastDodge);
            Publish("_currentCombo", _currentCombo);
        }

        [BlackboardEvent("OnEnemyAbilityMiss")]
        public void OnMiss()
        {
            _currentCombo++;
            if (_currentCombo > _maxCombo)
            {
                _maxCombo = _currentCombo;
                Publish("_maxCombo", _maxCombo);
            }

            Publish("_currentCombo", _currentCombo);
        }

        public override System.Collections.Generic.IEnumerable<(string, string)> GetDebugInfo()
        {
            yield return ("Combo",           _currentCombo.ToString());
            yield return ("Max Combo",        _maxCombo.ToString());
            yield return ("Dodge Time",       $"{_timeSinceLastDodge:F1}s");
            yield return ("Max Dodge Time",   $"{_maxDodgeTime:F1}s");
        }
    }
}
