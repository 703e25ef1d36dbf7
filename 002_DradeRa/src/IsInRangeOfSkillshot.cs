/*
 * Tests whether the champion is near a skillshot's line. It projects the champion's position onto
 * the infinite line through the cast start and target, then succeeds when the perpendicular
 * distance is at most AlarmedRange.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskName("Is In Range Of Skillshot")]
[TaskCategory("JalteLio/Conditionals")]
public class IsInRangeOfSkillshot : Conditional
{
    [Header("Input")]
    public SharedChampionController SelfController;
    public SharedCastData CastData;
    public bool CheckOnlyIfInPath;

    [Header("Range Settings")] 
    public float AlarmedRange = 3;
        
        private Vector3 CastStartPosition => CastData.Value.InitialCastingPosition;
        private Vector3 CastEndPosition   => CastData.Value.TargetPosition;
        private Vector3 SelfPosition      => SelfController.Value.transform.position;

        public override TaskStatus OnUpdate()
        {
                    // Direction of the skill shot
            Vector3 skillDir = (CastEndPosition - CastStartPosition).normalized;

            // Project this onto the line to locate the closest point on it
            float t = Vector3.Dot(SelfPosition - CastStartPosition, skillDir);

            // Closest point on the line
            Vector3 closestPoint = CastStartPosition + skillDir * t;
            // t is not clamped, so positions behind the start or past the target are measured
            // against the extended line. Example: start (0,0,0), end (10,0,0) and self (4,0,2)
            // give t = 4 and closest point (4,0,0). The distance is 2, which succeeds with the
            // default range of 3.
            Vector3 toShooter = SelfPosition - closestPoint;

            if (toShooter.magnitude <= AlarmedRange)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
        
}
