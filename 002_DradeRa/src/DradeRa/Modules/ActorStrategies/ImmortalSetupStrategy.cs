using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Marks an actor — e.g. a dummy — as immortal: it takes damage normally, but its health never
    /// drops below 1, so it can be hit repeatedly without ever dying.
    ///
    /// Create via: Assets > Create > Training > Actor Strategies > Immortal Setup Strategy
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Actor Strategies/Immortal Setup Strategy", fileName = "ImmortalSetupStrategy")]
    public class ImmortalSetupStrategy : ActorSetupStrategy
    {
        [BrainValue("Is Immortal"), Tooltip("If true, the actor takes damage normally but its health never drops below 1, so it cannot be killed."), UserEditable("Immortal")]
        public bool isImmortal = true;

        /// <summary>
        /// Applies the flag as configured, so a false value switches immortality off on an Actor
        /// that already had it.
        /// </summary>
        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Actor actor = actorInstance.GetComponent<Actor>();
            if (actor != null)
            {
                // The Actor enforces the health floor of 1 from here on. This strategy only sets
                // the flag once at spawn.
                actor.SetImmortal(isImmortal);
                return;
            }

            // A missing Actor only logs a warning and spawning continues, so a wrong prefab shows
            // up as a dummy that can die.
            Debug.LogWarning($"[{nameof(ImmortalSetupStrategy)}] Cannot apply filter to {actorInstance.name} — no Actor component found.");
        }
    }
}
