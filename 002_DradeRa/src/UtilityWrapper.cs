/*
 * Reports the fixed utilityValue set in the inspector, with no logic of its own.
 */
using BehaviorDesigner.Runtime.Tasks;

public class UtilityWrapper : Composite
{
    public float utilityValue;

    public override float GetUtility()
    {
        return utilityValue;
    }
}
