/*
 * Compares a shared integer with either a second shared integer or a fixed inspector value, chosen
 * by inputType. It returns Success when the selected ordering holds. A null input logs a warning
 * and fails. OnReset restores the defaults: a fixed comparison against 0 using biggerThan.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskCategory("Math")]
[TaskDescription("Compares an integer variable to another integer or shared integer variable.")]
public class IntSizeComparison : Conditional
{
    /// <summary>
    /// Each member maps to one operator in OnUpdate's switch, read as input versus second value;
    /// for example, biggerThan means input &gt; second.
    /// </summary>
    private enum comparisonMode
    {
        biggerThan,
        biggerOrEqual,
        smallerThan,
        smallerOrEqual,
    }

    /// <summary>
    /// Selects whether OnUpdate reads secondInputShared or secondInput; the other one is ignored.
    /// </summary>
    private enum inputMode
    {
        SharedInt,
        NormalInt
    }

    [Tooltip("The first variable to compare.")]
    public SharedInt input;

    [Tooltip("Choose whether to compare against a static value or another SharedInt.")]
    [SerializeField] private inputMode inputType;

    [Tooltip("The shared variable to compare against (if Input Type is SharedInt).")]
    public SharedInt secondInputShared;

    [Tooltip("The static value to compare against (if Input Type is NormalInt).")]
    public int secondInput;

    [Tooltip("The comparison logic to apply.")]
    [SerializeField] private comparisonMode mode;

    public override void OnStart()
    {
    }

    public override TaskStatus OnUpdate()
    {
        if (input == null)
        {
            Debug.LogWarning("IntSizeComparison: Input SharedInt is null.");
            return TaskStatus.Failure;
        }

        int compareValue;

        if (inputType == inputMode.SharedInt)
        {
            // A null secondInputShared only fails the task when SharedInt mode is selected.
            if (secondInputShared == null)
            {
                Debug.LogWarning("IntSizeComparison: Second Input SharedInt is null.");
                return TaskStatus.Failure;
            }

            compareValue = secondInputShared.Value;
        }
        else
        {
            compareValue = secondInput;
        }

        // The flag starts false, so an enum value outside the four cases fails.
        bool conditionMet = false;
        int currentValue = input.Value;

        switch (mode)
        {
            case comparisonMode.biggerThan:
                // Example: input 5 against 3 passes biggerThan and biggerOrEqual. Input 3 against
                // 3 passes only biggerOrEqual and smallerOrEqual.
                conditionMet = currentValue > compareValue;
                break;
            case comparisonMode.biggerOrEqual:
                conditionMet = currentValue >= compareValue;
                break;
            case comparisonMode.smallerThan:
                conditionMet = currentValue < compareValue;
                break;
            case comparisonMode.smallerOrEqual:
                conditionMet = currentValue <= compareValue;
                break;
        }

        return conditionMet ? TaskStatus.Success : TaskStatus.Failure;
    }

    public override void OnReset()
    {
        // Reset clears both shared references, so the task warns and fails until input is assigned
        // again.
        input = null;
        secondInputShared = null;
        secondInput = 0;
        mode = comparisonMode.biggerThan;
        inputType = inputMode.NormalInt;
    }
}
