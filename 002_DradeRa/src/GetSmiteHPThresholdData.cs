/*
 * Copies the player champion's smite damage into NewThreshold on every tick, then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


[TaskName("Get Smite HP Threshold Data")]
[TaskCategory("JalteLio/Getters")]
public class GetSmiteHPThresholdData : Action
{
    public SharedInt NewThreshold;

    public override TaskStatus OnUpdate()
    {
        NewThreshold.Value = MobaTrainingParent.GetChampionPlayer().GetSmiteDamage();
        return TaskStatus.Success;
    }
}
