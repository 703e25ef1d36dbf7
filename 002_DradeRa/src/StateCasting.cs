/*
 * Runs one cast of a casteable for an actor. On entry it checks cast range; if the target is too
 * far, it starts a chase toward the target actor or point and drops the owner to StateNone instead
 * of casting. In range, it starts the cast on the spell caster and the casteable, applies the
 * casting data's pause, attack reset, rotation and animation options, and fires the cast either at
 * once or after the cast time. Only None or Dead may follow it, and movement states cannot change
 * during it.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateCasting : AState
{
    public override ActorStates State => ActorStates.Casting;

    private readonly string _animatorTriggerName;
    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;

    private CastData _castData;
    private float _elapsedTime;
    private float _castTime;
    private SpellCasterManager _spellCaster;
    private BaseCasteable _casteable;
    private CastingDataSO _castingData;

    public StateCasting(Actor owner, CastData castData, BaseCasteable casteable) : base(owner,
        new List<ActorStates>() { ActorStates.None, ActorStates.Dead })
    {
        _casteable = casteable;
        _castingData = _casteable.CasteableData.castingData;
        // The animator trigger is the casteable's name followed by the casting data's extension.
        _animatorTriggerName = casteable.CasteableData.GetCasteableName() + _castingData.animationTriggerExtension;

        _castData = castData;
        _pathfinder = _owner.Pathfinder;
        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
        _spellCaster = casteable.SpellCaster;
        // The cast time is read once here, as a value, and the timer in UpdateState compares
        // against this copy.
        _castTime = casteable.GetCastTime();
    }

    public override void OnEnterState()
    {
        if (_casteable.RangeHandler.HasCastRange)
        {
            // Pattern matching on the casting data's type rewrites the cast data before the range
            // check.
            switch (_castingData)
            {
                case TargetedCastingDataSO:
                    // A targeted cast with an actor aims at the actor's current position from the
                    // caster's current position. Without an actor, the data is left as given.
                    if (_castData.TargetActor != null)
                    {
                        _castData = new CastData(_spellCaster.transform.position, _castData.TargetActor.transform.position, _castData.TargetActor);
                    }
                    break;

                case LocationCastingDataSO:
                    // A location cast keeps its points but drops any target actor, so an
                    // out-of-range location cast chases the point rather than an actor.
                    _castData = new CastData(_castData.InitialCastingPosition, _castData.TargetPosition, null);
                    break;
            }
            
            // Out of range, the method returns before anything starts; the chasing state is given
            // this state to set again on arrival.
            if (!CheckIsInRange(_casteable.RangeHandler.GetCastRange()))
            {
                return;
            }
            
        }
               
        // WithCastTime returns the data used from here on, stamped with this state's cast time.
        _castData = _castData.WithCastTime(_castTime);
        
        _spellCaster.StartCast(_casteable, _castData);
        _casteable.StartCasting(_castData);
            
        // Each flag below comes from the casting data and acts independently of the others.
        if (_castingData.stopOnCast)
        {
            _owner.ToPauseMovement();
        }

        if (_castingData.resetAutoAttack)
        {
            _owner.ResetAttack();
        }

        if (_castingData.rotate)
        {
            if (_castingData.rotateInstantly)
            {
                _owner.LookAtInstantly(_castData.TargetPosition);
            }
            else
            {
                _owner.LookAt(_castData.TargetPosition);
            }
        }

        if (_castingData.playAnimationOnCast)
        {
            _owner.AnimatorController?.OnCastStarted(_animatorTriggerName);
        }

        // With pawnAtCastStart the cast fires on entry; otherwise UpdateState fires it when the
        // timer runs out.
        if (_castingData.pawnAtCastStart)
        {
            _casteable.Cast(_castData);
        }

        // The timer starts only after a passed range check and a started cast.
        _elapsedTime = 0;
    }

    public override void UpdateState()
    {
        _elapsedTime += Time.deltaTime;

        // Example: with a 0.25 s cast time and 0.1 s frames, the cast completes on the third
        // update, at 0.3 s. A cast time of 0 completes on the first update.
        if (_elapsedTime >= _castTime)
        {
            if (!_castingData.pawnAtCastStart)
            {
                _casteable.Cast(_castData);
            }

            _spellCaster.FinishedCasting();
        }
    }

    public override void LateUpdateState()
    {
        _actorMovementHandler.UpdateMovement();
    }

    public override bool AllowsMovementStateChange()
    {
        return false;
    }

    private bool IsInRange(float castRange, float casterRange, float targetRange)
    {
        // Compares the unsquared distance to the target position with castRange plus casterRange
        // minus targetRange. With the defaults of 0, the limit is the cast range itself.
        return Vector3.Distance(_owner.transform.position, _castData.TargetPosition) <=
               castRange + casterRange - targetRange;
    }

    private bool CheckIsInRange(float castRange, float casterRange = 0, float targetRange = 0)
    {
        if (!IsInRange(castRange, casterRange, targetRange))
        {
            if (_castData.TargetActor != null)
            {
                // The chase is given the same limit as the range test.
                _owner.SetMovementState(new StateChasing(_owner, _castData.TargetActor, this,
                    castRange + casterRange - targetRange));
            }
            else
            {
                _owner.SetMovementState(new StateChasingLocation(_owner, _castData.TargetPosition, this,
                    castRange + casterRange - targetRange));
            }

            // The owner leaves casting for StateNone while it chases.
            _owner.SetState(new StateNone(_owner));
            return false;
        }

        return true;
    }
}
