/*
 * Behavior Designer action that publishes the controller's attack-speed value plus a fixed padding
 * as a float for other tasks to read, and fails with a logged error when the controller is
 * missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
[TaskName("Get Attack Speed Time")]
public class GetAtatckSpeedTime : Action
{
    [Header("Input")]
    public SharedChampionController ChampionController;
    public float extraTimeToAdd;

   
    [Header("Output")]
    [Space(20)]
    public SharedFloat AttackSpeedTime;



    public override void OnStart()
    {
        // Computed once per start, when the controller is set, as GetAttackSpeed() plus
        // extraTimeToAdd. OnUpdate only checks the controller.
        if (ChampionController.Value != null)
            AttackSpeedTime.Value = ChampionController.Value.GetAttackSpeed() + extraTimeToAdd;
    }

    public override TaskStatus OnUpdate()
    {

        // If the controller was null at start, the output keeps whatever value it held before.
        if (ChampionController.Value != null)
        {

            return TaskStatus.Success;
        }
        else
        {
            Debug.LogError(">>>Get Auto attack time: missing champion controller");
            return TaskStatus.Failure;
        }
    }
}
