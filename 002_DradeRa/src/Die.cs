/*
 * Behavior Designer action that tells the champion controller to destroy itself on start and then
 * reports Success.
 */
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Action")]
public class Die : Action
{
    public SharedChampionController SelfController;
    public override void OnStart()
    {
        SelfController.Value.ToSelfDestroy();
    }
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
