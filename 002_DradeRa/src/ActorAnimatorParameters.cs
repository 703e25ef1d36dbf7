using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an actor's state parameters on its animator: the movement and actor states as ints, set
/// when they change, and the movement and attack speeds as floats, refreshed every Tick. Only the
/// parameters the animator declares are written.
/// </summary>
public class ActorAnimatorParameters
{
    public const string MOVEMENT_STATE = "MovementState";
    public const string ACTOR_STATE = "ActorState";
    public const string MOVEMENT_SPEED = "MovementSpeed";
    public const string ATTACK_SPEED = "AttackSpeed";

    private Animator _animator;
    private Actor _owner;
    private readonly HashSet<int> _declared = new HashSet<int>();

    public ActorAnimatorParameters(Animator animator, Actor owner)
    {
        _animator = animator;
        _owner = owner;
        foreach (AnimatorControllerParameter parameter in animator.parameters)
        {
            _declared.Add(parameter.nameHash);
        }
    }

    public void SetMovementState(ActorMovementStates state)
    {
        if (_animator && IsDeclared(MOVEMENT_STATE))
        {
            _animator.SetInteger(MOVEMENT_STATE, (int)state);
        }
    }

    public void SetActorState(ActorStates state)
    {
        if (_animator && IsDeclared(ACTOR_STATE))
        {
            _animator.SetInteger(ACTOR_STATE, (int)state);
        }
    }

    public void Tick()
    {
        if (!_animator || !_owner)
        {
            return;
        }

        if (IsDeclared(MOVEMENT_SPEED))
        {
            _animator.SetFloat(MOVEMENT_SPEED, _owner.GetSpeedInUnityUnits());
        }

        if (IsDeclared(ATTACK_SPEED))
        {
            _animator.SetFloat(ATTACK_SPEED, _owner.GetAttackSpeed());
        }
    }

    private bool IsDeclared(string parameter) => _declared.Contains(Animator.StringToHash(parameter));

    public void Dispose()
    {
        _animator = null;
        _owner = null;
        _declared.Clear();
    }
}
