/*
 * Switches some other component on or off every frame according to distance. Subclasses decide
 * what to switch and when, typically via IsTargetBeyondThreshold. Initialize must run before the
 * first Update, because the distance check reads _target.
 */
using UnityEngine;

public abstract class ComponentControllerWithDistance : MonoBehaviour
{
    protected Actor _target;
    protected float _distanceThresholdInUnityScale;

    public void Initialize(Actor target, float distanceThresholdInLolSpace)
    {
        _target = target;
        // The threshold is converted once here, so later checks compare distances in Unity units.
        _distanceThresholdInUnityScale = EasingUtil.EspaceLolToUni(distanceThresholdInLolSpace);
    }

    private void Update()
    {
        if (ShouldComponentBeEnabled())
        {
            EnableComponent();
        }
        else
        {
            DisableComponent();
        }
    }

    protected bool IsTargetBeyondThreshold()
    {
        return Vector3.Distance(_target.transform.position, transform.position) > _distanceThresholdInUnityScale;
    }
    
    protected abstract void EnableComponent();
    protected abstract void DisableComponent();
    
    protected abstract bool ShouldComponentBeEnabled();
}
