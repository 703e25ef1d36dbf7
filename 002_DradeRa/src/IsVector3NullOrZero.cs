/*
 * Treats an unassigned shared vector, or one within epsilon of the origin, as empty and succeeds.
 * Any longer vector fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Vector3")]
public class IsVector3NullOrZero : Conditional
{
    public SharedVector3 VectorToCheck;
    
    public float epsilon = 0.001f;
    
    public override TaskStatus OnUpdate()
    {
        if (VectorToCheck == null) return TaskStatus.Success;

        // The squared comparison means that with epsilon 0.001, any vector up to length 0.001
        // passes.
        if (VectorToCheck.Value.sqrMagnitude <= epsilon * epsilon) // If True the shared is null or 0
            return TaskStatus.Success;
        
        return TaskStatus.Failure;
    }
}
