/*
 * Extends the utility selector so that whichever child it is running is mirrored into two shared
 * variables and broadcast through a static event, for display or logging. Start and end reset the
 * mirror to index -1 and an empty name. Child start, child execution and every CurrentChildIndex
 * query refresh it, and they raise the event when the index is not negative.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class DebugUtilitySelector : UtilitySelector
{
    public SharedInt runningChildIndex;
    public SharedString runningChildName;
    private BehaviorTree _tree;

    /// <summary>
    /// Static, so one subscriber hears every instance and uses the tree argument to tell them
    /// apart. It fires on each refresh, even when the index has not changed.
    /// </summary>
    public static event System.Action<BehaviorTree, int, string> RunningChildChanged;

    public override void OnAwake()
    {
        base.OnAwake();
        _tree = Owner as BehaviorTree;
    }

    public override void OnStart()
    {
        base.OnStart();
        UpdateDebugVars(-1);
    }

    public override void OnChildStarted(int childIndex)
    {
        base.OnChildStarted(childIndex);
        UpdateDebugVars(childIndex);
        FireIfValid(childIndex);
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        base.OnChildExecuted(childStatus);
        int index = base.CurrentChildIndex();
        UpdateDebugVars(index);
        FireIfValid(index);
    }

    public override void OnEnd()
    {
        UpdateDebugVars(-1);
        base.OnEnd();
    }

    /// <summary>
    /// The base selector calls this itself as well, so each of its own lookups also updates the
    /// debug values and may fire the event.
    /// </summary>
    public override int CurrentChildIndex()
    {
        int index = base.CurrentChildIndex();
        UpdateDebugVars(index);
        FireIfValid(index);
        return index;
    }

    private void UpdateDebugVars(int idx)
    {
        if (runningChildIndex != null)
            runningChildIndex.Value = idx;

        string childName = string.Empty;
        // The bounds and null checks let -1 or an out-of-range index yield an empty name instead
        // of throwing.
        if (idx >= 0 && idx < children.Count && children[idx] != null)
            childName = children[idx].FriendlyName;

        if (runningChildName != null)
            runningChildName.Value = childName;
    }

    private void FireIfValid(int idx)
    {
        if (idx < 0)
            return;

        string childName = idx < children.Count && children[idx] != null ? children[idx].FriendlyName : string.Empty;
        RunningChildChanged?.Invoke(_tree, idx, childName);
    }
}
