/*
 * Behavior Designer getter that picks a point for dodging a skillshot, stepping sideways away from
 * the cast line. It projects the champion's position onto the line from the cast start toward its
 * target, takes the direction from that point back to the champion, turns it by a random angle
 * that leans toward zero, and stores a point DodgeDistance away along it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskName("Get Dodge Position For Skillshot")]
[TaskCategory("JalteLio/Getters")]

public class GetDodgePositionForSkillshot : Action
{
    [Header("Input")]
    public SharedChampionController SelfController;
    public SharedCastData CastData;

    [Header("Output")]
    public SharedVector3 DodgePosition; 

    public float DodgeDistance = 5f;

    [Header("Angle Variance")]
    public SharedFloat MaxAngleVariance = 15f;

    [Range(1f, 5f)]
    public SharedFloat CenterBias = 2f;
    private Vector3 CastStartPosition => CastData.Value.InitialCastingPosition;
    private Vector3 CastEndPosition => CastData.Value.TargetPosition;
    private Vector3 SelfPosition => SelfController.Value.transform.position;

    public override TaskStatus OnUpdate()
    {
        Vector3 lineDirection = (CastEndPosition - CastStartPosition).normalized;
        // Projection gives the point on the infinite cast line closest to the champion, so
        // positions before the start or past the end also work.
        float projectionLength = Vector3.Dot(SelfPosition - CastStartPosition, lineDirection);
        Vector3 projectedPoint = CastStartPosition + lineDirection * projectionLength;
        Vector3 perpendicularDirection = (SelfPosition - projectedPoint);

        // When the champion stands on the line, the sideways direction falls back to Cross(up,
        // direction), which is the right-hand side of the cast direction.
        if (perpendicularDirection.sqrMagnitude < 0.001f)
            perpendicularDirection = Vector3.Cross(Vector3.up, lineDirection);

        perpendicularDirection.Normalize();
        
        float compoundAngle = 0f;
        
        // Averaging several uniform draws pulls the result toward 0. With CenterBias 2 and
        // variance 15, draws of 10 and -4 give 3 degrees.
        for (int i = 0; i < CenterBias.Value; i++)
        {
            compoundAngle += Random.Range(-MaxAngleVariance.Value, MaxAngleVariance.Value);
        }
        
        compoundAngle /= CenterBias.Value;
        perpendicularDirection = Quaternion.Euler(0, compoundAngle, 0) * perpendicularDirection;
        
        // The dodge point is measured from the champion, not from the line, so it always lies
        // DodgeDistance away from the current position.
        Vector3 dodgePoint = SelfPosition + perpendicularDirection * DodgeDistance;
        DodgePosition.Value = dodgePoint;
        return TaskStatus.Success;
    }
}
