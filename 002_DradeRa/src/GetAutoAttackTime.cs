/*
 * Behavior Designer action that, on start, writes the controller's wind-up time plus
 * extraTimeToAdd to AATime. With wind-up 0.25 and padding 0.1, for example, it writes 0.35. The
 * update then succeeds only if the controller is still set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskName("Get AA Time")]
public class GetAutoAttackTime : Action
{
    [Header("Input")]
    public SharedChampionController ChampionController;
    public float extraTimeToAdd;

   
    [Header("Output")]
    [Space(20)]
    public SharedFloat AATime;



    public override void OnStart()
    {
        if (ChampionController.Value != null)
            AATime.Value = ChampionController.Value.GetWindUpTime() + extraTimeToAdd;
    }


    public override TaskStatus OnUpdate()
    {

        // A missing controller leaves AATime as it was, logs an error and fails.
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
