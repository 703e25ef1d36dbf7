/*
 * Behavior Designer action that copies the champion controller from its input variable into an
 * actor output variable, so tasks that take an actor can use it.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskName("ChampionController -> Actor")]
[TaskCategory("JalteLio/Action")]
public class ConvertChampionControllerToActor : Action
{
    [Header("Input")]
    public SharedChampionController ControllerToConvert;

    [Space(10)]
     [Header("Output")]
    public SharedActor ConvertedActor;

    public override TaskStatus OnUpdate()
    {
        // Only the shared variable is checked here; a set variable whose Value is null still gives
        // Success and writes null to the output.
        if (ControllerToConvert == null) return TaskStatus.Failure;
        ConvertedActor.Value = ControllerToConvert.Value;
        return TaskStatus.Success;
    }
}
