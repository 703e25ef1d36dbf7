/*
 * Behavior Designer getter whose update reports Success on every tick and writes nothing to
 * PointToRunTo.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Getters")]
public class GetDefensivePositionFromChampion : Action
{
    public SharedChampionController ThisChampionController;
    public SharedChampionController EnemyChampion;
    public float Distance;
    [Header("Output")]
    public SharedVector3 PointToRunTo;
    
    /// <summary>
    /// Reading this property needs a controller value, because it goes straight to its transform.
    /// </summary>
    private Transform ThisTransform =>ThisChampionController.Value.transform;
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
