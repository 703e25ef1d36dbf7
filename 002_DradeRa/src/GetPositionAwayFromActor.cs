/*
 * Writes a point Distance away from this champion, straight out along the line from the actor to
 * the champion; for example, self at (2,0,0), actor at the origin and Distance 5 give (7,0,0).
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Getters")]
public class GetPositionAwayFromActor : Action
{
    public SharedChampionController ThisChampionController;

    public override TaskStatus OnUpdate()
    {
        PointToRunTo.Value = ThisTransform.position +
                             ((ThisTransform.position - ActorToRunFrom.Value.transform.position).normalized * Distance);
        return TaskStatus.Success;
    }

    public SharedActor ActorToRunFrom;
    public float Distance;

    [Header("Output")] public SharedVector3 PointToRunTo;

    private Transform ThisTransform => ThisChampionController.Value.gameObject.transform;
}
