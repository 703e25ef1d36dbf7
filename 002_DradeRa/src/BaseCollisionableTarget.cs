/*
 * Counts down a timed target's lifetime, with expiry reported as a Disappear failure. Contact with
 * a collider tagged Projectile scores a success and then removes the target.
 */
using UnityEngine;

public class BaseCollisionableTarget : BaseTarget, ICollisionableTarget
{

    public virtual void InitializeTarget(ITargetSolver targetSolver, float lifeTime)
    {
        _targetSolver = targetSolver;
        _lifetime = lifeTime;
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

    public bool collisioned { get; }

    public void onCollision()
    {
        // The success is always booked as ETargetTypes.Minion, whatever _targetType holds.
        _targetSolver.AddSuccess(ETargetTypes.Minion);
        _targetSolver.RemoveTargetFromList(this);
        Remove();
    }

    protected void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Projectile"))
        {
            onCollision();
        }
    }
}
