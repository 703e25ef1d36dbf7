/*
 * Gives a point RangeFromInitialPoint away from self, on a horizontal line at right angles to the
 * line toward the other actor; the side is chosen at random once per OnStart.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Getters")]
[TaskName("Perpendicular position to actor (random direction)")]
public class GetPerpendicularPositionToActor : Action
{
    [Header("Input")] public SharedChampionController SelfController;
    public SharedActor OtherActor;
    public float RangeFromInitialPoint;
    [Header("Output")] public SharedVector3 ResultPosition;

    private Vector3 SelfTransform => SelfController.Value.gameObject.transform.position;
    private Vector3 OtherTransform => OtherActor.Value.gameObject.transform.position;
    int _directionSign; // +1 or -1


    public override void OnStart()
    {
        // Picked once per start, so repeated OnUpdate ticks keep the same side while the position
        // follows both actors.
        _directionSign = (UnityEngine.Random.value < 0.5f) ? 1 : -1;
    }

    public override TaskStatus OnUpdate()
    {
        // The cross product with up lies flat and at right angles to the self-to-other vector; if
        // the two actors share a position it is zero, and the result is self's own position.
        var dir = Vector3.Cross(OtherTransform - SelfTransform, Vector3.up).normalized *
                  _directionSign;

        ResultPosition.Value = SelfTransform + dir * RangeFromInitialPoint;
        return TaskStatus.Success;
    }

    public override void OnDrawGizmos()
    {
        if (ResultPosition != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(ResultPosition.Value, RangeFromInitialPoint);
        }
    }
}
