/*
 * Sets up a spawned champion so an external behaviour tree can wait on a target entity and then
 * try to steal it. Apply turns the champion toward the target, sets its immunity, attaches a new
 * BehaviorTree running the configured tree, and passes it the target actor, the target transform,
 * the movement speed and the wait in seconds. It then grants a spell shield buff and makes the
 * champion untargetable. The target comes from the public field or from the blackboard watch, and
 * Apply reads it only at the moment it runs.
 */
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    [CreateAssetMenu(menuName = "Training/Modules/Strategies/Actor/Steal Entity AI", fileName = "StealEntityStrategy")]
    [ModuleInfo("Actor Strategies", "Steal Entity AI", "Makes a champion wait until a specific entity get below a threshold, and after a certain time flashes and smites to steal it.")]
    public class StealEntityStrategy : ActorSetupStrategy
    {
        public GameObject entityToAttack;

        [BrainValue("Movement Speed", "Champion movement speed")]
        public IntLogaritmic movementSpeed = new IntLogaritmic(350);

        [BrainValue("Time Before Steal", "Time between target entity's HP reaching threshold and the champion attempting to steal it, in ms")]
        [UserEditable("Steal Time in MS", Min = 0, Max = 5000)]
        public int waitTime = 700;

        [BrainValue("Is Immune", "If true, the actor will not take any damage and cannot be killed.")]
        public bool isImmortal = true;

        [SerializeField, BlackboardKey, BrainValue("Entity To Attack", "Target entity to control HP state and attempt to steal")]
        string _entityKey = "";

        [BrainValue("Behaviour Tree", null)]
        public BehaviorDesigner.Runtime.ExternalBehaviorTree tree;

        [BlackboardEvent("OnEnemySmite")]
        protected System.Action OnEnemySmite;

        GameObject actorInstance;
        TrainingModule context;
        BehaviorDesigner.Runtime.BehaviorTree runtimeTree;

        [BlackboardWatch("_entityKey")]
        void OnEntityKeyUpdated(object value)
        {
            entityToAttack = (GameObject)value;
        }

        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            this.actorInstance = actorInstance;
            this.context = context;
            // With no target, nothing is configured: no immunity, tree, buff or untargetable
            // status.
            if (entityToAttack != null)
            {
                var championController = actorInstance.GetComponent<ChampionController>();
                if (championController == null)
                {
                    Debug.LogWarning($"[AttackCasterStrategy] Requires ChampionController on {actorInstance.name}.");
                    return;
                }

                // Face the target entity, not the own movement direction.
                var toTarget = (entityToAttack != null ? entityToAttack.transform.position : Vector3.zero) - actorInstance.transform.position;
                // Dropping the height difference keeps the turn around the vertical axis. The
                // check below avoids assigning a zero forward vector when the actor stands
                // directly above or below the target.
                toTarget.y = 0f;
                if (toTarget != Vector3.zero)
                {
                    championController.transform.forward = toTarget;
                }


                Vector3 newPos = actorInstance.transform.position;
                championController.RePosition(newPos, default);
                if (movementSpeed == null)
                {
                    movementSpeed = new IntLogaritmic(350);
                }

                championController.SetImmune(isImmortal);
                // Each call adds another BehaviorTree component to the actor.
                runtimeTree = actorInstance.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
                runtimeTree.ExternalBehavior = tree;


                SharedActor stha = entityToAttack.GetComponent<Actor>();
                // These names must match the variables declared in the external tree, or that tree
                // variable stays unset.
                runtimeTree.SetVariable("EntityToAttack", stha);
                SharedIntLogaritmic movementSpeedSh = (SharedIntLogaritmic)movementSpeed;
                runtimeTree.SetVariable("movementSpeed", movementSpeedSh);
                BehaviorDesigner.Runtime.SharedTransform targetSha = entityToAttack.transform;
                runtimeTree.SetVariable("TargetTransform", targetSha);

                BehaviorDesigner.Runtime.SharedFloat sf = waitTime / 1000f;
                runtimeTree.SetVariable("WaitTimeBeforeSteal", sf);


                championController.BuffManager.ApplyBuff("SpellShield", "Training");
                championController.ActorInGameStatus.TargetableStatus.SetUntargetable();
            }
        }
    }
}
