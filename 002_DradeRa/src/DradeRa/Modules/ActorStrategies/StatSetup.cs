/*
 * Sets an actor's gold value every time and, when health is positive, sets both max and current
 * health to that value; an actor without an Actor component is skipped silently.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    [CreateAssetMenu(menuName = "Training/Modules/Strategies/Actor/Stats Setup", fileName = "StatsSetup")]
    public class StatSetup : ActorSetupStrategy
    {
        /// <summary>
        /// A health of 0 leaves the actor's existing health in place. A gold value of 0 is still
        /// written.
        /// </summary>
        [UserEditable("health", Min = 0), BrainValue("Health","Max and current health at the beginning, set to 0 for default")]
        public int health = 100;

        [BrainValue("Gold Value","Gold value given when killed"), UserEditable("Gold Value", Min = 0, Max = 1000)]
        public int goldValue = 10;

        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Actor actor = actorInstance.GetComponent<Actor>();
            if (actor != null)
            {
                actor.SetGoldValue(goldValue);

                if (health > 0)
                {
                    actor.SetMaxHealth(health);
                    actor.SetHealth(health);
                }
            }
        }
    }
}
