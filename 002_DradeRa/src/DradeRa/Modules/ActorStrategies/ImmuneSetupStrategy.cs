using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Marks an actor — e.g. a dummy — as immune: it takes no damage at all, so it cannot be killed
    /// and its health stays unchanged.
    ///
    /// Unlike <see cref="ImmortalSetupStrategy"/>, which still takes lethal damage but clamps it to
    /// 1 HP, this strategy ignores every damage source entirely — it is invincible outright.
    ///
    /// Create via: Assets > Create > Training > Actor Strategies > Immune Setup Strategy
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Actor Strategies/Immune Setup Strategy", fileName = "ImmuneSetupStrategy")]
    public class ImmuneSetupStrategy : ActorSetupStrategy
    {
        [BrainValue("Is Immune"), Tooltip("If true, the actor will not take any damage and cannot be killed."), UserEditable("Immune")]
        public bool isImmune = true;

        /// <summary>
        /// Applies the flag as configured, so a false value switches immunity off. It does not just
        /// leave the actor as it was.
        /// </summary>
        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Actor actor = actorInstance.GetComponent<Actor>();
            if (actor != null)
            {
                // The Actor ignores damage from here on. Its health stays at whatever value spawn
                // or other strategies gave it.
                actor.SetImmune(isImmune);
                return;
            }

            // A missing Actor only logs a warning and spawning continues, so the dummy simply
            // takes damage.
            Debug.LogWarning($"[{nameof(ImmuneSetupStrategy)}] Cannot apply filter to {actorInstance.name} — no Actor component found.");
        }
    }
}
