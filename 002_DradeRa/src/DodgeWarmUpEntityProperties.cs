/*
 * Spawn settings for dodge targets. For each new entity it samples the current lifetime from the
 * logarithmic value and initialises the entity's BaseClickTarget with the manager and the
 * interaction key.
 */
using UnityEngine;

public class DodgeWarmUpEntityProperties : IEntityProperties
{
    private FloatLogaritmic _targetLifeTime;
    private ITargetSolver _manager;
    private KeyAction _interactKeyAction;

    public DodgeWarmUpEntityProperties(DodgeWarmUpManager manager, FloatLogaritmic targetLifeTime, KeyAction interactKeyAction)
    {
        this._manager = manager;
        this._targetLifeTime = targetLifeTime;
        this._interactKeyAction = interactKeyAction;
    }

    public void SetEntityProperties(GameObject entity)
    {
        entity.GetComponent<BaseClickTarget>().InitializeTarget(_manager, _targetLifeTime.GetValue(), _interactKeyAction);
    }

}
