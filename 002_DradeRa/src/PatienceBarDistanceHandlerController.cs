/*
 * Shows a PatienceBarHandler while the target is farther than the threshold and hides it
 * otherwise, calling SetActive every frame through the base class. Initialize stores the bar
 * before the base setup.
 */
using UnityEngine;

public class PatienceBarDistanceHandlerController : ComponentControllerWithDistance
{
    private PatienceBarHandler _patienceBarHandler;

    public void Initialize(PatienceBarHandler component, Actor target, float distanceThresholdInLolSpace)
    {
        _patienceBarHandler = component;
        Initialize(target, distanceThresholdInLolSpace);
    }
    
    protected override void EnableComponent()
    {
        _patienceBarHandler.SetActive(true);
    }

    protected override void DisableComponent()
    {
        _patienceBarHandler.SetActive(false);
    }

    protected override bool ShouldComponentBeEnabled()
    {
        return IsTargetBeyondThreshold();
    }
}
