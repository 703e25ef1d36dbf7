/*
 * Turns a roaming dummy's positioning into a drift around a point by adding a JitterAroundPoint
 * and filling its Settings from these fields. Every min/max pair is reordered with Min/Max before
 * it is passed on, so swapped inspector values still form a valid range. All other fields are
 * copied across unchanged, with no clamping. The base RoamingBehaviorSetup.Apply calls
 * CreateRoamPositions and gives the returned component to the RoamingActorAI. Early reversals are
 * handled separately: a RoamJitter component is added only when earlyReverseChance is above zero.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Wires up moving dummies as an orbiting drift around a guard point: constraining, smooth,
    /// imperfect movement. Defaults produce the base pattern of JitterAroundPoint.
    ///
    /// Create via: Assets > Create > Training > Modules > Strategies > Actor > Point Jitter Behavior
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Modules/Strategies/Actor/Point Jitter Behavior", fileName = "PointJitterBehavior")]
    public class PointJitterBehaviorSetup : RoamingBehaviorSetup
    {
        /// <summary>
        /// Reach values are reordered before use. Entering 3 and 1.5 gives minReach 1.5 and
        /// maxReach 3.
        /// </summary>
        [Header("Legs"), UserEditable("Jitter Min Distance", Min = 0.2f, Max = 10f), BrainValue("Min Reach")]
        public float minReach = 1.5f;
        [UserEditable("Jitter Max Distance", Min = 0.2f, Max = 10f), BrainValue("Max Reach")]
        public float maxReach = 3f;
        /// <summary>
        /// The axis angle and its variance are copied into Settings as entered.
        /// </summary>
        [Header("Direction"), BrainValue("Axis Angle")]
        public float axisAngle = 0f;
        [BrainValue("Axis Angle Variance")]
        public float axisAngleVariance = 20f;
        /// <summary>
        /// The leg deviation is copied across unchanged, so the user panel's 0..45 range is the
        /// only bound shown.
        /// </summary>
        [UserEditable("Direction Variation", Min = 0f, Max = 45f), BrainValue("Leg Deviation")]
        public float legDeviation = 10f;

        /// <summary>
        /// Axis drift is copied directly into Settings, with 0 passed as 0.
        /// </summary>
        [BrainValue("Axis Drift")]
        public float axisDrift = 0f;

        /// <summary>
        /// Same-side chance is passed without clamping.
        /// </summary>
        [BrainValue("Same Side Chance")]
        public float sameSideChance = 0.1f;

        /// <summary>
        /// Desync is copied into Settings as entered.
        /// </summary>
        [Header("Desync"), BrainValue("Desync")]
        public float desync = 0.6f;

        /// <summary>
        /// Anchor drift is copied directly into Settings.
        /// </summary>
        [BrainValue("Anchor Drift")]
        [Header("Anchor")]
        public float anchorDrift = 0f;

        /// <summary>
        /// The pause chance is copied as is. The two durations are reordered, so entering 0.6 and
        /// 0.15 still produces 0.15..0.6.
        /// </summary>
        [Header("Pauses"), UserEditable("Pause Chance", Min = 0f, Max = 1f), BrainValue("Pause Chance")]
        public float pauseChance = 0.2f;
        [BrainValue("Pause Min Duration")]
        public float pauseMinDuration = 0.15f;
        [BrainValue("Pause Max Duration")]
        public float pauseMaxDuration = 0.6f;

        /// <summary>
        /// The distances are reordered before use in the same way as reach and pause duration.
        /// </summary>
        [Header("Direction changes"), UserEditable("Direction Change Chance", Min = 0f, Max = 1f), BrainValue("Direction Change Chance")]
        public float directionChangeChance = 0.15f;
        [BrainValue("Direction Change Min Distance")]
        public float directionChangeMinDistance = 0.8f;
        [BrainValue("Direction Change Max Distance")]
        public float directionChangeMaxDistance = 1.6f;

        /// <summary>
        /// Jiggle chance and scale are copied across unchanged.
        /// </summary>
        [Header("Jiggles"), UserEditable("Jiggle Chance", Min = 0f, Max = 1f), BrainValue("Jiggle Chance")]
        public float jiggleChance = 0.2f;
        [BrainValue("Jiggle Scale")]
        public float jiggleScale = 0.35f;

        /// <summary>
        /// The leash radius is passed into Settings as entered.
        /// </summary>
        [BrainValue("Leash Radius")]
        public float leashRadius = 3f;

        /// <summary>
        /// These fields matter only when the chance is above zero. At 0, no RoamJitter is added and
        /// the intervals and streak are never read.
        /// </summary>
        [Header("Early reversals"), BrainValue("Early Reverse Chance")]
        public float earlyReverseChance = 0f;
        [BrainValue("Early Reverse Min Interval")]
        public float earlyReverseMinInterval = 0.2f;
        [BrainValue("Early Reverse Max Interval")]
        public float earlyReverseMaxInterval = 0.8f;
        /// <summary>
        /// The streak limit goes to RoamJitter unchanged.
        /// </summary>
        [BrainValue("Early Reverses In A Row")]
        public int earlyReverseMaxInARow = 2;

        protected override ISpawnPositions CreateRoamPositions(GameObject actorInstance)
        {
            // A new JitterAroundPoint is added on each call and configured once through
            // SetParameters.
            JitterAroundPoint jitter = actorInstance.AddComponent<JitterAroundPoint>();
            jitter.SetParameters(new JitterAroundPoint.Settings
            {
                minReach = Mathf.Min(minReach, maxReach),
                maxReach = Mathf.Max(minReach, maxReach),
                axisAngle = axisAngle,
                axisAngleVariance = axisAngleVariance,
                legDeviation = legDeviation,
                axisDrift = axisDrift,
                sameSideChance = sameSideChance,
                desync = desync,
                pauseChance = pauseChance,
                pauseMinDuration = Mathf.Min(pauseMinDuration, pauseMaxDuration),
                pauseMaxDuration = Mathf.Max(pauseMinDuration, pauseMaxDuration),
                directionChangeChance = directionChangeChance,
                directionChangeMinDistance = Mathf.Min(directionChangeMinDistance, directionChangeMaxDistance),
                directionChangeMaxDistance = Mathf.Max(directionChangeMinDistance, directionChangeMaxDistance),
                jiggleChance = jiggleChance,
                jiggleScale = jiggleScale,
                anchorDrift = anchorDrift,
                leashRadius = leashRadius
            });

            // This is called before returning, so the RoamJitter exists before the AI receives the
            // positions.
            ApplyEarlyReversals(actorInstance);

            return jitter;
        }

        void ApplyEarlyReversals(GameObject actorInstance)
        {
            if (earlyReverseChance <= 0f)
            {
                return;
            }

            // Example: entering 0.8 and 0.2 still builds RangeValues(0.2, 0.8).
            float minInterval = Mathf.Min(earlyReverseMinInterval, earlyReverseMaxInterval);
            float maxInterval = Mathf.Max(earlyReverseMinInterval, earlyReverseMaxInterval);

            RoamJitter jitter = actorInstance.AddComponent<RoamJitter>();
            jitter.SetParameters(new RangeValues(minInterval, maxInterval), earlyReverseChance, earlyReverseMaxInARow);
        }
    }
}
