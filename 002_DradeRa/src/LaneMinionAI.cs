using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks a minion down its lane path and fights whatever its MinionTargetHandler picks on the
/// way: it attacks while the handler has a target in reach and goes back to the path when it has
/// none.
/// </summary>
public class LaneMinionAI : SimpleFiniteStateMachine
{
    private List<Vector3> _path;
    private MinionTargetHandler _targetHandler;
    private MinionAttackState _attackState;

    private void Awake()
    {
        _controller = GetComponent<Actor>();
        if (!_controller)
        {
            Debug.LogError(">>>LaneMinionAI: Couldn't find an Actor component");
        }
    }

    public void Initialize(List<Vector3> path)
    {
        _path = path;
        _targetHandler = gameObject.AddComponent<MinionTargetHandler>();
        _targetHandler.Initialize(_controller);
        InitStates();
    }

    protected override void InitStates()
    {
        FollowPathState followPathState = new FollowPathState(_path, this);
        followPathState.transitions.Add(new Transition("FollowPathToAttack", States.Attack,
            new Condition_BoolDelegateCondition(() => _targetHandler.IsTargetAvailable())));
        states.Add(followPathState);

        _attackState = new MinionAttackState(this, null, _targetHandler);
        _attackState.transitions.Add(new Transition("AttackToFollowPath", followPathState.StateName,
            new Condition_BoolDelegateCondition(() => !_targetHandler.IsTargetAvailable())));
        states.Add(_attackState);

        // A higher priority target picked mid-fight is attacked at once.
        _targetHandler.OnSetNewTarget += OnSetNewTarget;

        ChangeState(followPathState.StateName);
    }

    private void OnSetNewTarget(Actor target)
    {
        if (_currentState == _attackState && target != null)
        {
            _attackState.UpdateTarget(target);
        }
    }
}
