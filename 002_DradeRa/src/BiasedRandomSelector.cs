using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskDescription("Randomly selects a child to execute, with adjustable bias toward the first child")]
[TaskName("Biased Random Selector")]
[TaskCategory("JalteLio/Composite")]
public class BiasedRandomSelector : Composite
{
    public SharedFloat FirstChildBias = 0.6f;

    public SharedBool ReEvaluateOnRestart = true;

    private bool _hasSelected = false;
    private int _currentChildIndex = -1;

    /// <summary>
    /// With ReEvaluateOnRestart false, a restart keeps the previous pick until a success or running
    /// out of children clears _hasSelected.
    /// </summary>
    public override void OnStart()
    {
        // Only select a new child if we should re-evaluate or this is the first time
        if (ReEvaluateOnRestart.Value || !_hasSelected)
        {
            SelectRandomChild();
            _hasSelected = true;
        }
    }

    public override int CurrentChildIndex()
    {
        return _currentChildIndex;
    }

    public override bool CanExecute()
    {
        return _currentChildIndex >= 0 && _currentChildIndex < children.Count;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        // If we executed the selected child successfully, we're done
        if (childStatus == TaskStatus.Success)
        {
            _currentChildIndex = -1;
            _hasSelected = false;
        }
        // If the child failed, move on to the next one until none are left
        else if (childStatus == TaskStatus.Failure)
        {
            _currentChildIndex++;
            if (_currentChildIndex >= children.Count)
            {
                _currentChildIndex = -1;
                _hasSelected = false;
            }
        }
    }

    private void SelectRandomChild()
    {
        if (children == null || children.Count == 0)
        {
            _currentChildIndex = -1;
            return;
        }

        float firstChildWeight = Mathf.Clamp01(FirstChildBias.Value);

        // Generate random number between 0 and 1
        float random = Random.value;

        // If random number falls within the first child's bias range
        if (random < firstChildWeight)
        {
            _currentChildIndex = 0;
        }
        else
        {
            // Distribute remaining probability among other children
            if (children.Count > 1)
            {
                int remainingChildren = children.Count - 1;
                float remainingWeight = 1f - firstChildWeight;
                float weightPerOtherChild = remainingWeight / remainingChildren;

                // Normalize the random value to the remaining range
                float normalizedRandom = (random - firstChildWeight) / remainingWeight;

                // Select which of the remaining children to execute
                _currentChildIndex = 1 + Mathf.FloorToInt(normalizedRandom * remainingChildren);

                // Ensure we don't go out of bounds
                _currentChildIndex = Mathf.Clamp(_currentChildIndex, 1, children.Count - 1);
            }
            else
            {
                // Only one child available, select it
                _currentChildIndex = 0;
            }
        }
    }

    public override void OnEnd()
    {
        // Reset selection state if we're re-evaluating on restart
        if (ReEvaluateOnRestart.Value)
        {
            _hasSelected = false;
        }
    }

    public override void OnReset()
    {
        // This restores the inspector defaults of 0.6 and true.
        FirstChildBias = 0.6f;
        ReEvaluateOnRestart = true;
    }
}
