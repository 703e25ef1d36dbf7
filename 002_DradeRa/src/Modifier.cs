/*
 * Base for actor modifiers. Awake binds the Actor on the same object and destroys the modifier if
 * there is none. Update calls Apply every _updateFrequency seconds while _isActive. The timer
 * keeps counting while inactive, so reactivation can apply on its very next frame.
 */
using UnityEngine;

[RequireComponent(typeof(Actor))]
public abstract class Modifier : MonoBehaviour
{
    protected Actor _controller;
    protected float _updateFrequency;
    protected float ctb;
    protected bool _isActive = true;

    protected abstract void Apply();
    protected abstract void CheckScaling();
    
    protected virtual void Awake()
    {
        _controller = GetComponent<Actor>();
        if (!_controller)
        {
            Debug.LogError(">>>Modifier: Couldn't find Actor Controller to be attached to. Destroying modifier");
            Destroy(this);
        }
    }

    protected virtual void Update()
    {
        ctb += Time.deltaTime;
        if (!_isActive || ctb < _updateFrequency)
            return;
        Apply();
        ctb = 0;
    }
}
