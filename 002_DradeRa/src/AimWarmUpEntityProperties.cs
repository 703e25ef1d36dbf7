/*
 * Sets up each spawned warm-up target from a manager, two logarithmic progressions and a key map.
 * It reads the current lifetime and speed values and passes them to that object's AimWarmUpTarget,
 * which must be present.
 */
using UnityEngine;

public class AimWarmUpEntityProperties : IEntityProperties
{
    private FloatLogaritmic _targetLifeTime;
    private FloatLogaritmic _targetSpeed;
    private KeyAction[] _keyAction;
    private AimWarmUpManager _manager;
    public void SetEntityProperties(GameObject entity)
    {
        entity.GetComponent<AimWarmUpTarget>().Initialize(_manager,_targetLifeTime.GetValue(),_targetSpeed.GetValue(),_keyAction);
    }

    public AimWarmUpEntityProperties(AimWarmUpManager manager ,FloatLogaritmic targetLifeTime, FloatLogaritmic targetSpeed,KeyAction[] keyAction)
    {
        _manager = manager;
        _targetLifeTime = targetLifeTime;
        _targetSpeed = targetSpeed;
        _keyAction = keyAction;
    }
}
