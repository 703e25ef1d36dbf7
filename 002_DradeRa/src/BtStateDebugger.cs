/*
 * Debug component that records the last child index and name reported by DebugUtilitySelector's
 * RunningChildChanged event. When a tree is assigned, events from other trees are ignored.
 * OnEnable and OnDisable pair the subscription, and Reset fills the tree from the same GameObject
 * when the component is added in the editor.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class BtStateDebugger : MonoBehaviour
{
    private BehaviorTree behaviorTree;

    void Reset()
    {
        if (!behaviorTree) behaviorTree = GetComponent<BehaviorTree>();
    }

    void OnEnable()
    {
        DebugUtilitySelector.RunningChildChanged += OnRunningChildChanged;
    }

    void OnDisable()
    {
        DebugUtilitySelector.RunningChildChanged -= OnRunningChildChanged;
    }

    void OnRunningChildChanged(BehaviorTree tree, int idx, string name)
    {
        // If this MonoBehaviour is assigned to a specific tree, enforce it.
        if (behaviorTree != null && tree != behaviorTree) return;

        _lastIdx = idx;
        _lastName = name ?? string.Empty;
    }

    void OnDrawGizmos()
    {
        // Nothing happens until the first event has set an index.
        if (_lastIdx < 0) return;
        var pos = transform.position + Vector3.up * 2.0f;


        if (!string.IsNullOrEmpty(_lastName))
            _ = _lastName;


        var style = new GUIStyle();
        style.normal.textColor = Color.red;
        style.alignment = TextAnchor.MiddleCenter;
        style.fontStyle = FontStyle.Bold;
    }

    /// <summary>
    /// -1 means no event has arrived yet.
    /// </summary>
    private int _lastIdx = -1;
    private string _lastName = "";
}
