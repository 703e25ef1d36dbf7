/*
 * Fetches the player champion from MobaTrainingParent on every tick and publishes its controller
 * and transform.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskName("Get Player Info")]
[TaskCategory("JalteLio/Getters")]
public class GetPlayerInfo : Action
{
    [Tooltip("Player transform")] public SharedTransform PlayerTransform;
    [Tooltip("Player Controller")] public SharedChampionController PlayerController;

    public override TaskStatus OnUpdate()
    {
        PlayerController.Value = MobaTrainingParent.GetChampionPlayer();
        // On failure PlayerTransform keeps whatever it held before.
        if (PlayerController.Value == null)
            return TaskStatus.Failure;

        PlayerTransform.Value = PlayerController.Value.transform;
        return TaskStatus.Success;
    }
}
