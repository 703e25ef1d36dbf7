/*
 * Aggregates the player's auto-attack outcomes into counts and running totals published on the
 * blackboard. Training start zeroes the totals and subscribes to the player's AttackHandler, and
 * Tick keeps retrying until that handler exists. Each finished or interrupted attack reaches one
 * handler as AttackOptimizationData, which updates the totals, raises the optimized or cancelled
 * action and republishes all five values. Training end removes both subscriptions and clears the
 * handler reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    [CreateAssetMenu(
        menuName = "Training/Modules/Attack Stats Module",
        fileName = "AttackStatsTModule"
    )]
    [ModuleInfo("Scoring & Rules", "Attack Stats", "Tracks the player's auto-attack execution: optimized vs cancelled attacks, deviation and optimization totals.")]
    public class AttackStatsTModule : LogicTModule
    {
        /// <summary>
        /// Raised once per attack whose result is Optimized; every other result raises
        /// OnAttackCancelled instead.
        /// </summary>
        [BlackboardEvent("OnAttackOptimized")]
        public Action OnAttackOptimized;

        [BlackboardEvent("OnAttackCancelled")]
        public Action OnAttackCancelled;

        [BlackboardPublish("AttacksOptimized")] private int   _attacksOptimized;
        [BlackboardPublish("AttacksCancelled")] private int   _attacksCancelled;
        [BlackboardPublish("AttackTotalDeviation")]      private float _totalDeviation;
        [BlackboardPublish("AttackTotalOptimization")]   private float _totalOptimizationPercentage;
        [BlackboardPublish("AttackTotalInterruption")]   private float _totalInterruptionPercentage;

        /// <summary>
        /// Null until hooked. While it is null, Tick retries the hook and unsubscribing does
        /// nothing.
        /// </summary>
        private AttackHandler _attackHandler;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _attacksOptimized             = 0;
            _attacksCancelled             = 0;
            _totalDeviation               = 0f;
            _totalOptimizationPercentage  = 0f;
            _totalInterruptionPercentage  = 0f;
            PublishTotals();
            TryHookPlayer();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            // Player may not be spawned yet at OnStart with a spawner — retry each tick until hooked.
            if (_attackHandler == null)
                TryHookPlayer();
        }

        private void TryHookPlayer()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            // Returns without changing state when no player or handler exists yet, leaving
            // _attackHandler null so the next tick tries again.
            if (player == null || player.AttackHandler == null) return;
            _attackHandler = player.AttackHandler;
            _attackHandler.OnAttackInterruptedData += HandleAttackData;
            _attackHandler.OnAttackFinishedData    += HandleAttackData;
        }

        private void HandleAttackData(AttackOptimizationData data)
        {
            // Deviation and interruption are summed for every attack whatever its result, while
            // optimization percentage is added only for optimized ones, so the averages in
            // GetDebugInfo divide by different counts.
            _totalDeviation              += data.DeviationSeconds;
            _totalInterruptionPercentage += data.InterruptionPercentage;

            if (data.Result == AttackOptimizationData.AttackOptimizationResult.Optimized)
            {
                _attacksOptimized++;
                _totalOptimizationPercentage += data.OptimizationPercentage;
                OnAttackOptimized?.Invoke();
            }
            else
            {
                _attacksCancelled++;
                OnAttackCancelled?.Invoke();
            }

            PublishTotals();
        }

        private void PublishTotals()
        {
            this.Publish("AttacksOptimized",           _attacksOptimized);
            this.Publish("AttacksCancelled",           _attacksCancelled);
            this.Publish("AttackTotalDeviation",       _totalDeviation);
            this.Publish("AttackTotalOptimization",    _totalOptimizationPercentage);
            this.Publish("AttackTotalInterruption",    _totalInterruptionPercentage);
        }

        public override void OnTrainingEnd()
        {
            // Unsubscribing before the base end and nulling the reference means a later
            // OnTrainingStart hooks the handler again.
            UnsubscribeFromAttackHandler();
            base.OnTrainingEnd();
        }

        private void UnsubscribeFromAttackHandler()
        {
            if (_attackHandler == null) return;
            _attackHandler.OnAttackInterruptedData -= HandleAttackData;
            _attackHandler.OnAttackFinishedData    -= HandleAttackData;
            _attackHandler = null;
        }

        public override IEnumerable<(string, string)> GetDebugInfo()
        {
            int     total           = _attacksOptimized + _attacksCancelled;
            // Example: 3 optimized attacks with summed optimization 2.4, and 5 attacks in all with
            // summed deviation 1.5, give "80%" and "0.30s". Zero counts yield 0 instead of
            // dividing by zero.
            float   avgOptimization = _attacksOptimized != 0 ? _totalOptimizationPercentage / _attacksOptimized : 0f;
            float   avgDeviation    = total != 0 ? _totalDeviation / total : 0f;

            yield return ("Optimized",      $"{_attacksOptimized}/{total}");
            yield return ("Avg Optimization", $"{avgOptimization * 100f:F0}%");
            yield return ("Avg Deviation",  $"{avgDeviation:F2}s");
        }
    }
}
