/*
 * Turns a HealthOverTimeModifier on while the target is farther than the threshold and off while
 * within it, re-checked every frame through the base class. Initialize stores the modifier before
 * the base setup.
 */
using UnityEngine;

public class HealthOverTimeDistanceHandlerController : ComponentControllerWithDistance
{
    private HealthOverTimeModifier _healthOverTimeModifier;

    public void Initialize(HealthOverTimeModifier component, Actor target, float distanceThresholdInLolSpace)
    {
        _healthOverTimeModifier = component;
        Initialize(target, distanceThresholdInLolSpace);
    }
    
    protected override void EnableComponent()
    {
        _healthOverTimeModifier.enabled = true;
    }

    protected override void DisableComponent()
    {
        _healthOverTimeModifier.enabled = false;
    }

    protected override bool ShouldComponentBeEnabled()
    {
        return IsTargetBeyondThreshold();
    }
}
