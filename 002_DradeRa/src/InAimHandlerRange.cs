/*
 * Turns the aim handler's own range test into a task status: success when CheckTargetIsInRange
 * returns true, failure otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Combat")]
[TaskName("In AimHandler Range")]
public class InAimHandlerRange : Conditional
{
    public SharedCasterAimHandler AimHandler;
    public override TaskStatus OnUpdate()
    {
        if (AimHandler.Value.CheckTargetIsInRange())
        {
            return TaskStatus.Success;
        }
        
        return TaskStatus.Failure;
    }
}
