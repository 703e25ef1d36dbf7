/*
 * Value describing one cast: where it started, where it aims, at whom, and how long it takes.
 * Every field is private and set only through the constructor or WithCastTime.
 */
using UnityEngine;

public struct CastData
{
    Vector3 _targetPosition;
    Vector3 _initialCastingPosition;
    Actor _targetActor;
    float _castTime;

    public Vector3 TargetPosition => _targetPosition;
    public Vector3 InitialCastingPosition => _initialCastingPosition;
    public Actor TargetActor => _targetActor;
    public float CastTime => _castTime;

    public CastData(Vector3 initialCastingPosition, Vector3 targetPosition = new Vector3(), Actor targetActor = null)
    {
        _targetPosition = targetPosition;
        _initialCastingPosition = initialCastingPosition;
        _targetActor = targetActor;
        _castTime = 0;
    }

    /// <summary>
    /// Returns a changed copy and leaves this value as it was; the constructor always starts the
    /// cast time at zero.
    /// </summary>
    public CastData WithCastTime(float castTime)
    {
        CastData castData = this;
        castData._castTime = castTime;
        return castData;
    }
}
