/*
 * Turns configured blackboard events into score totals. At the start of a run, each rule with an
 * event name gets a handler that adds that rule's value. Each rule with a value name gets a zeroed
 * blackboard value. If a HUD is in the scene, it is told which score types to show and each is set
 * to zero. Totals are kept twice: by value name for publishing, and by score type name for the
 * HUD, so rules that share a type add into one HUD figure. Handlers are removed when the run ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Generic Scoring Module", fileName = "EventScoringTModule")]
    [ModuleInfo("Scoring & Rules", "Event Scoring", "A generic scoring counter relying on blackboard events.")]
    public class EventScoringTModule : LogicTModule
    {
        [SerializeField]
        [Header("Configuration")]
        private List<ScoreRule> scoreRules = new List<ScoreRule>();

        /// <summary>
        /// Keyed by blackboard value name, so two rules naming the same value add into one total:
        /// values 5 and 10 give 15 after one of each event.
        /// </summary>
        private Dictionary<string, int> _runtimeScores = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by the score type's enum name, which merges rules that share a type even when
        /// their value names differ.
        /// </summary>
        private Dictionary<string, int> _hudScores = new Dictionary<string, int>();
        private readonly List<(string, System.Action)> _registeredEvents = new List<(string, System.Action)>();

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();

            _runtimeScores.Clear();
            _hudScores.Clear();

            HUDController hud = FindObjectOfType<HUDController>();
            if (hud != null)
            {
                // Types are combined with bitwise OR, so the HUD gets one mask holding every type
                // the rules use.
                ScoreType combinedType = ScoreType.None;
                foreach (var rule in scoreRules)
                {
                    combinedType |= rule.scoreType;
                    hud.UpdateParameter(rule.scoreType, "0");
                }
                hud.SetParameters(combinedType);
            }

            foreach (var rule in scoreRules)
            {
                if (!string.IsNullOrEmpty(rule.blackboardEventName))
                {
                    // The lambda captures this rule, so every fired event adds exactly that rule's
                    // value. It is kept so the end of the run can unregister it.
                    System.Action handler = () => AddScore(rule);
                    Blackboard.RegisterEvent(rule.blackboardEventName, handler);
                    _registeredEvents.Add((rule.blackboardEventName, handler));
                }

                if (!string.IsNullOrEmpty(rule.blackboardValueName))
                {
                    if (!_runtimeScores.ContainsKey(rule.blackboardValueName))
                    {
                        _runtimeScores[rule.blackboardValueName] = 0;
                    }
                    Publish(rule.blackboardValueName, 0);
                }
            }
        }

        public override void OnTrainingEnd()
        {
            // Unregistered so a later start does not add each rule's score twice.
            foreach (var (eventName, handler) in _registeredEvents)
                Blackboard?.UnregisterEvent(eventName, handler);
            _registeredEvents.Clear();
            base.OnTrainingEnd();
        }

        private void AddScore(ScoreRule rule)
        {
            // Looked up on each score, so a missing HUD only skips the display update while both
            // totals still grow.
            HUDController hud = FindObjectOfType<HUDController>();

            if (!string.IsNullOrEmpty(rule.blackboardValueName))
            {
                if (!_runtimeScores.ContainsKey(rule.blackboardValueName))
                {
                    _runtimeScores[rule.blackboardValueName] = 0;
                }
                _runtimeScores[rule.blackboardValueName] += rule.value;
                Publish(rule.blackboardValueName, _runtimeScores[rule.blackboardValueName]);
            }

            string scoreTypeStr = rule.scoreType.ToString();
            if (!_hudScores.ContainsKey(scoreTypeStr))
            {
                _hudScores[scoreTypeStr] = 0;
            }
            _hudScores[scoreTypeStr] += rule.value;

            if (hud != null)
            {
                hud.UpdateParameter(rule.scoreType, _hudScores[scoreTypeStr].ToString());
            }
        }

        public override IEnumerable<(string, bool)> GetDynamicEvents()
        {
            foreach (var rule in scoreRules)
            {
                if (!string.IsNullOrEmpty(rule.blackboardEventName))
                {
                    yield return (rule.blackboardEventName, false);
                }
            }
        }
    }
}
