/*
 * Connects the scene's idle counter to a training run. Starting a run finds the counter, starts it
 * with a progression built from the three idle settings and publishes the starting seconds. Each
 * tick copies the counter's remaining seconds to the blackboard when they change. Once they reach
 * zero, the tick fires the expiry event and, if enabled, kills the player. Ending the run stops
 * the counter. With no counter in the scene, every step after the search does nothing.
 */
using System;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenuAttribute(menuName = "Training/Modules/Idle Counter Module", fileName = "IdleCounterTModule")]
    [ModuleInfo("Logic", "Idle Counter", "Drives the scene IdleCounter. Drains while the player is inactive and can kill the player when it reaches zero.")]
    public class IdleCounterTModule : LogicTModule
    {
        [BrainValue("Idle Seconds")]
        [UserEditable("Idle Seconds", Min = 3, Max = 120)]
        public float stopSecondsInitial = 10;

        [BrainValue("Idle Seconds Progression")]
        public float stopSecondsProgressionValue;

        [BrainValue("Idle Progression Cycle")]
        public float stopSecondsProgressionTime;

        [BrainValue("Kill Player On Expire")]
        [Tooltip("Training kills the player when the counter empties. Survival leaves it as pressure only.")]
        public bool killPlayerOnExpire = true;

        [BlackboardPublish("IdleSeconds")]
        private float _idleSeconds;

        [BlackboardEvent("OnIdleExpired")]
        public Action OnIdleExpired;

        private IdleCounter _counter;
        /// <summary>
        /// Set on expiry so the event and the kill happen once per run, rather than on every tick
        /// while the counter sits at zero.
        /// </summary>
        private bool _expired;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _expired = false;
            _counter = FindObjectOfType<IdleCounter>();
            if (_counter == null)
            {
                Debug.LogWarning(">>> IdleCounterTModule: no IdleCounter found in the scene. Skipping.");
                return;
            }

            _counter.Play(new FloatProgression(stopSecondsInitial, stopSecondsProgressionValue, stopSecondsProgressionTime));
            _idleSeconds = stopSecondsInitial;
            Publish("IdleSeconds", _idleSeconds);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (_counter == null || _expired)
            {
                return;
            }

            float current = _counter.GetSeconds();
            // Publishing only when the value moves keeps blackboard updates to the frames where
            // the counter actually changed.
            if (!Mathf.Approximately(current, _idleSeconds))
            {
                _idleSeconds = current;
                Publish("IdleSeconds", _idleSeconds);
            }

            // Any value at or below zero counts as expired, so a counter that overshoots into
            // negatives still triggers.
            if (current > 0f)
            {
                return;
            }

            _expired = true;
            OnIdleExpired?.Invoke();

            if (killPlayerOnExpire)
            {
                ChampionController player = MobaTrainingParent.GetChampionPlayer();
                if (player != null)
                {
                    player.ToDie();
                }
            }
        }

        public override void OnTrainingEnd()
        {
            if (_counter != null)
            {
                _counter.Stop();
            }

            base.OnTrainingEnd();
        }

        public override System.Collections.Generic.IEnumerable<(string, string)> GetDebugInfo()
        {
            yield return ("Idle", $"{_idleSeconds:F1}s");
            yield return ("Kills On Expire", killPlayerOnExpire.ToString());
        }
    }
}
