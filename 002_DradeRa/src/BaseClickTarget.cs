/*
 * Counts down a timed target's lifetime every frame and reports each outcome to its ITargetSolver.
 * Running out of time is a Disappear failure, a click with the matching key or with no key is a
 * success, and any other key is a Missclick. Every outcome then removes the target.
 */
using UnityEngine;

public class BaseClickTarget : BaseTarget, IClickableTarget
{
   
    protected KeyAction _interactKeyAction;

    public virtual void InitializeTarget(ITargetSolver targetSolver, float lifeTime, KeyAction interactKeyAction)
    {
        _targetSolver = targetSolver;
        _lifetime = lifeTime;
        _interactKeyAction = interactKeyAction;
    }

    protected override void Update()
    {
        _lifetime -= Time.deltaTime;
        if (_lifetime <= 0)
        {
            _targetSolver.AddFailure(_targetType, EFailureType.Disappear);
            Remove();
        }
    }

    public void SetInteractKey(KeyAction newKeyAction)
    {
        _interactKeyAction = newKeyAction;
    }

    public virtual void OnClick(KeyAction keyAction = KeyAction.none)
    {
        // KeyAction.none works as a wildcard, so a caller that passes no key always scores a
        // success.
        if(keyAction == _interactKeyAction || keyAction == KeyAction.none)
        {
            _targetSolver.AddSuccess(_targetType);
        }
        else
        {
            _targetSolver.AddFailure(_targetType, EFailureType.Missclick);
        }
        Remove();

    }
}
