/*
 * Spawn settings for mouse precision targets: each new entity's MousePrecisionClickTarget is
 * initialised with the manager as solver, float.MaxValue as lifetime and the configured key.
 */
using UnityEngine;

public class MousePrecisionEntityProperties : IEntityProperties
{
    private ITargetSolver _targetSolver;
    private MousePrecisionManager _mousePrecisionManager;
    private KeyAction _interactKeyAction;

    public MousePrecisionEntityProperties(MousePrecisionManager targetSolver, KeyAction interactKeyAction)
    {
        this._targetSolver = targetSolver;
        this._mousePrecisionManager = targetSolver;
        this._interactKeyAction = interactKeyAction;
    }

    public void SetEntityProperties(GameObject entity)
    {
        entity.GetComponent<MousePrecisionClickTarget>().InitializeTarget(_targetSolver, float.MaxValue, _interactKeyAction);
    }
}
