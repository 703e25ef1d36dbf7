/*
 * Turns a roaming dummy's positioning into navmesh hops broken by sidestep bursts, and can add a
 * separate fake-out component. The base RoamingBehaviorSetup.Apply adds a RoamingActorAI, then
 * calls CreateRoamPositions and passes the returned RandomNavMeshPoint to the AI along with the
 * rolled speed and lifespan. The single sidestepChance dial sets the burst frequency and also
 * scales the largest sidestep length and the largest burst size. Fake-outs come from a RoamJitter
 * component, which is added only when fakeOutProbability is above zero.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Wires up moving dummies as a shuffle: long travel legs between nearby navigable points, broken
    /// by short lateral sidesteps, over a single navmesh agent.
    ///
    /// Create via: Assets > Create > Training > Modules > Strategies > Actor > Jittering Behavior
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Modules/Strategies/Actor/Jittering Behavior", fileName = "JitteringBehavior")]
    public class JitteringBehaviorSetup : RoamingBehaviorSetup
    {
        /// <summary>
        /// Both hop bounds and the deviation go to RandomNavMeshPoint.SetParameters exactly as
        /// entered. Unlike the fake-out intervals, the two bounds are not reordered here.
        /// </summary>
        [Header("Travel")]
        [BrainValue("Min Hop"), Tooltip("Shortest travel leg between sidestep bursts.")]
        public float minHopDistance = 6f;
        [BrainValue("Max Hop"), Tooltip("Longest travel leg between sidestep bursts.")]
        public float maxHopDistance = 12f;
        [BrainValue("Travel Deviation"), Tooltip("Degrees the heading may drift per travel leg. Small keeps the path readable.")]
        public float travelDeviation = 8f;

        /// <summary>
        /// Before use, the dial is clamped to 0..1, so 1.5 acts as 1 and -0.2 acts as 0. The
        /// clamped value is passed on as the sidestep chance and is also the blend factor for the
        /// largest distance and count.
        /// </summary>
        [Header("Sidesteps"), UserEditable("Jitter", Min = 0f, Max = 1f, Tooltip = "How much the targets stutter sideways while moving."), BrainValue("Sidestep Chance"), Tooltip("The single jitter dial: drives how often bursts happen and how big they get. 0 is a clean path, 1 is frequent long shuffles at the full sidestep range.")]
        public float sidestepChance = 0.35f;
        /// <summary>
        /// This value is always passed as the sidestep floor. At jitter 0 the blended maximum
        /// equals it, so every step has this exact length.
        /// </summary>
        [BrainValue("Sidestep Min Distance"), Tooltip("Shortest sidestep - what a jitter of 0 would give. Keep small: a twitch, not a detour.")]
        public float sidestepMinDistance = 0.5f;
        [BrainValue("Sidestep Max Distance"), Tooltip("Longest sidestep, reached at full jitter.")]
        public float sidestepMaxDistance = 1.1f;
        /// <summary>
        /// The minimum count is passed unchanged. Only the maximum count is blended by the dial and
        /// then rounded.
        /// </summary>
        [BrainValue("Sidestep Min Count"), Tooltip("Fewest sidesteps in one burst. 1 gives the occasional single flick.")]
        public int sidestepMinCount = 1;
        [BrainValue("Sidestep Max Count"), Tooltip("Most sidesteps in one burst. Rolled per burst, so bursts vary in size.")]
        public int sidestepMaxCount = 4;
        /// <summary>
        /// Variance and same-side chance go straight to SetSidestepParameters without clamping.
        /// </summary>
        [BrainValue("Sidestep Variance"), Tooltip("How much each step may differ in length from the rest of its burst.")]
        public float sidestepVariance = 0.3f;
        [BrainValue("Same Side Chance"), Tooltip("Chance a step repeats its side instead of alternating back, breaking up the zigzag.")]
        public float sameSideChance = 0.2f;

        /// <summary>
        /// These fields are read only when fakeOutProbability is above zero. Otherwise no
        /// RoamJitter is added, and the interval and streak values have no effect.
        /// </summary>
        [Header("Fake outs")]
        [BrainValue("Fake Out Probability"), Tooltip("Chance of abandoning a travel leg part way, on top of the sidesteps. 0 disables it.")]
        public float fakeOutProbability = 0f;
        /// <summary>
        /// The two bounds may be entered in either order. ApplyFakeOuts takes their min and max
        /// before building the RangeValues.
        /// </summary>
        [BrainValue("Fake Out Min Interval"), Tooltip("Shortest gap between fake out rolls.")]
        public float fakeOutMinInterval = 0.2f;
        [BrainValue("Fake Out Max Interval"), Tooltip("Longest gap between fake out rolls.")]
        public float fakeOutMaxInterval = 1.5f;
        [BrainValue("Fake Outs In A Row"), Tooltip("How many fake outs may happen back to back before one leg has to be walked out.")]
        public int fakeOutMaxInARow = 2;

        /// <summary>
        /// Any earlier positioning component is ignored, because a new RandomNavMeshPoint is added
        /// on every call.
        /// </summary>
        protected override ISpawnPositions CreateRoamPositions(GameObject actorInstance)
        {
            RandomNavMeshPoint roam = actorInstance.AddComponent<RandomNavMeshPoint>();
            roam.SetParameters(minHopDistance, maxHopDistance, travelDeviation);

            // One dial drives both the frequency and the reach of the sidesteps, so the range stays
            // coherent and 0/1 mean what they say.
            float jitter = Mathf.Clamp01(sidestepChance);
            // Worked example with the defaults: jitter 0.35 gives a largest sidestep of 0.5 + (1.1
            // - 0.5) × 0.35 = 0.71.
            float maxDistance = Mathf.Lerp(sidestepMinDistance, sidestepMaxDistance, jitter);
            // With the defaults, Lerp(1, 4, 0.35) = 2.05, which rounds to 2 as the largest burst
            // size.
            int maxCount = Mathf.RoundToInt(Mathf.Lerp(sidestepMinCount, sidestepMaxCount, jitter));

            roam.SetSidestepParameters(
                jitter,
                sidestepMinDistance,
                maxDistance,
                sidestepMinCount,
                maxCount,
                sidestepVariance,
                sameSideChance);

            // This runs before the positions are returned, so the fake-out component sits on the
            // actor by the time the base Apply configures the AI.
            ApplyFakeOuts(actorInstance);

            return roam;
        }

        void ApplyFakeOuts(GameObject actorInstance)
        {
            if (fakeOutProbability <= 0f)
            {
                return;
            }

            // Example: a min of 1.5 with a max of 0.2 still produces the range 0.2..1.5.
            float minInterval = Mathf.Min(fakeOutMinInterval, fakeOutMaxInterval);
            float maxInterval = Mathf.Max(fakeOutMinInterval, fakeOutMaxInterval);

            RoamJitter jitter = actorInstance.AddComponent<RoamJitter>();
            jitter.SetParameters(new RangeValues(minInterval, maxInterval), fakeOutProbability, fakeOutMaxInARow);
        }
    }
}
