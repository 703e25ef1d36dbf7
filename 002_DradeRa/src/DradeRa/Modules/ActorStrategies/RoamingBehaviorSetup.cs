using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Wires up an actor to roam around on its own: it gets its own RoamingActorAI and a
    /// positioning module at spawn.
    ///
    /// Speed and lifespan are rolled fresh each spawn.
    ///
    /// Create via: Assets > Create > Training > Modules > Strategies > Actor > Roaming Behavior
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Modules/Strategies/Actor/Roaming Behavior", fileName = "RoamingBehavior")]
    public class RoamingBehaviorSetup : ActorSetupStrategy
    {
        public enum LookTarget
        {
            SpawnerOrigin,  // The origin of the Actor that spawns this actor, useful for facing AoE spells
            Player,         // The player
            WorldZero       // The world origin
        }

        // ==========================================
        // SPEED
        // ==========================================

        [UserEditable("Min Speed", Min = 0f, Max = 1000f), BrainValue("Movement Min Speed"), Tooltip("Minimum speed of the dummy")]
        public IntLogaritmic minSpeed = new IntLogaritmic(300);
        [UserEditable("Max Speed", Min = 0f, Max = 1000f), BrainValue("Movement Max Speed"), Tooltip("Maximum speed of the dummy")]
        public IntLogaritmic maxSpeed = new IntLogaritmic(400);

        // ==========================================
        // LIFESPAN
        // ==========================================


        [UserEditable("Lifespan", Min = 1f, Max = 30f), BrainValue("Life Span"), Tooltip("How long it lives in seconds")]
        public FloatLogaritmic lifeSpan = new FloatLogaritmic(10f);


        // ==========================================
        // POSITIONING
        // ==========================================

        [BrainValue("Search Type"), Tooltip("How it finds points to move to")]
        public PointSearchType searchType;

        [Header("Orientation"), BrainValue("Look Target"), Tooltip("Where should the actor look immediately on spawn?")]
        public LookTarget lookAtTarget;

        /// <summary>
        /// Faces the actor toward its look target, then attaches the AI and positioning. Speed and
        /// lifespan are rolled fresh on every call.
        /// </summary>
        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Vector3 lookAtPos = Vector3.zero;
            switch (lookAtTarget)
            {
                case LookTarget.SpawnerOrigin:
                    // With no parent, the look target stays at the world origin.
                    if (actorInstance.transform.parent != null)
                    {
                        lookAtPos = actorInstance.transform.parent.position;
                    }
                    break;

                case LookTarget.Player:
                    // With no player found, the look target also falls back to the world origin.
                    ChampionController player = MobaTrainingParent.GetChampionPlayer();
                    if (player != null)
                    {
                        lookAtPos = player.transform.position;
                    }
                    break;

                case LookTarget.WorldZero:
                    lookAtPos = Vector3.zero;
                    break;

                default:
                    break;
            }

            // Flattens the target to the actor's own height, so turning only yaws and never tilts
            // the actor.
            lookAtPos.y = actorInstance.transform.position.y;

            Vector3 directionToTarget = lookAtPos - actorInstance.transform.position;
            // Skips the turn when the target is almost on top of the actor, where LookAt would
            // have no usable direction.
            if (directionToTarget.sqrMagnitude > 0.001f)
            {
                actorInstance.transform.LookAt(lookAtPos);
            }

            RoamingActorAI ai = actorInstance.AddComponent<RoamingActorAI>();

            // Positioning is created through the virtual hook, so subclasses supply their own
            // point picker here.
            ISpawnPositions positions = CreateRoamPositions(actorInstance);

            // Ranges left null in saved or hand-built assets fall back to this module's defaults
            // rather than being treated as an error.
            minSpeed ??= new IntLogaritmic(300);
            maxSpeed ??= new IntLogaritmic(400);
            lifeSpan ??= new FloatLogaritmic(10f);

            // Sorting the two speeds lets a min above the max still give a valid range, e.g. 400
            // and 300 roll between 300 and 400.
            int minSpeedValue = Mathf.Min(minSpeed.GetValue(), maxSpeed.GetValue());
            int maxSpeedValue = Mathf.Max(minSpeed.GetValue(), maxSpeed.GetValue());
            // Random.Range with int arguments excludes the max, so the rolled speed never equals
            // the max value unless min and max are equal.
            int movementSpeed = Mathf.RoundToInt(Random.Range(minSpeedValue, maxSpeedValue));

            ai.SetParamaters(movementSpeed, lifeSpan.GetValue(), null, positions);
        }

        /// <summary>
        /// The physics search finds points by physics queries. Every other search type uses the
        /// navmesh.
        /// </summary>
        protected virtual ISpawnPositions CreateRoamPositions(GameObject actorInstance)
        {
            if (searchType == PointSearchType.PHYSICS)
            {
                return actorInstance.AddComponent<FurthestPhysicsPoint>();
            }
            else
            {
                return actorInstance.AddComponent<FurthestNavMeshPoint>();
            }
        }
    }
}
