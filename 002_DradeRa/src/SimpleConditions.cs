/*
 * Provides the tests that transitions use: distance to a transform or a point, a wrapped
 * predicate, a latched event flag and a repeating timer. OnEnter resets a condition and OnUpdate
 * advances it. Only the timer overrides OnUpdate, and only the event trigger and the timer
 * override OnEnter.
 */
using UnityEngine;

public abstract class Condition
{
    public Delegates.VoidVoidDelegate OnConditionTriggered;

    public abstract bool CheckCondition();
    public virtual void OnEnter()
    {

    }
    public virtual void OnUpdate()
    {

    }
}

public class Condition_AtDistance : Condition
{
    float _range;
    Transform _target;
    Transform _myself;

    public Condition_AtDistance(float range, Transform target, Transform myself)
    {
        _range = range;
        _target = target;
        _myself = myself;
    }

    public override bool CheckCondition()
    {
        if (_target == null)
        {
            return false;
        }
        // Strictly under the range. A target at exactly the range distance fails here and also
        // fails Condition_OutOfRange, which needs strictly more.
        return Vector3.Distance(_myself.position, _target.position) < _range;
    }
}
public class Condition_AtDistanceFromPosition : Condition
{
    float _range;
    Vector3 _target;
    Transform _myself;

    public Condition_AtDistanceFromPosition(float range, Vector3 target, Transform myself)
    {
        _range = range;
        _target = target;
        _myself = myself;
    }

    public override bool CheckCondition() => Vector3.Distance(_myself.position, _target) < _range;

    /// <summary>
    /// The point is stored by value, so a mover that picks a new destination must push it here, or
    /// the check keeps testing the old point.
    /// </summary>
    public void UpdateTargetPosition(Vector3 newPosition) => _target = newPosition;
}

public class Condition_BoolDelegateCondition : Condition
{
    public delegate bool DelegateCondition();
    private DelegateCondition _myEvent;

    public Condition_BoolDelegateCondition(DelegateCondition delegateCondition)
    {
        _myEvent = delegateCondition;
    }



    /// <summary>
    /// The predicate is evaluated fresh on every check, so it can read fields that are assigned
    /// after this condition is built.
    /// </summary>
    public override bool CheckCondition() => _myEvent();

}

public class Condition_EventTrigger : Condition
{
    bool _trigger = false;

    public override void OnEnter()
    {
        _trigger = false;
    }

    public void Trigger()
    {
        // Latches: once triggered, it stays true on every check until OnEnter clears it.
        _trigger = true;
    }

    public override bool CheckCondition()
    {
        return _trigger;
    }
}

public class Condition_OutOfRange : Condition
{
    float _range;
    Transform _target;
    Transform _myself;

    public Condition_OutOfRange(float range, Transform target, Transform myself)
    {
        _range = range;
        _target = target;
        _myself = myself;
    }
    public override bool CheckCondition()
    {
        // A missing or destroyed target counts as out of range.
        if (_target == null)
        {
            return true;
        }
        return Vector3.Distance(_myself.position, _target.position) > _range;
    }
}

public class Condition_Timer : Condition
{
    float _counter;
    float _timeToReach;

    RangeValuesProgression _rangeValues;

    public Condition_Timer(float timeToReach)
    {
        _counter = 0;

        _rangeValues = new RangeValuesProgression(timeToReach,timeToReach);

        CalculateTimeToReach();
    }

    public Condition_Timer(RangeValues rangeValues)
    {
        _rangeValues = new RangeValuesProgression(rangeValues);

        CalculateTimeToReach();
    }

    public Condition_Timer(RangeValuesProgression rangeValues)
    {
        _rangeValues = rangeValues;

        CalculateTimeToReach();
    }

    public override void OnEnter()
    {
        base.OnEnter();

        _counter = 0;

        CalculateTimeToReach();
    }

    public override void OnUpdate()
    {
        // The counter advances only when OnUpdate is called, so a timer that is never updated
        // never fires.
        _counter += Time.deltaTime;
    }

    public override bool CheckCondition()
    {
        // Fires once, then restarts at zero with a freshly drawn duration. With a 2 s duration it
        // returns true on the first check at or after 2 s, then false until another 2 s pass.
        if (_counter >= _timeToReach)
        {
            _counter = 0;

            CalculateTimeToReach();
            return true;
        }
        return false;
    }

    private void CalculateTimeToReach()
    {
        _timeToReach = _rangeValues.GetValueInRange();
    }  
}
