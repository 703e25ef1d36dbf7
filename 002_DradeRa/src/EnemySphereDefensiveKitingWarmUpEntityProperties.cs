/*
 * Carries the settings a spawner applies to each new kiting sphere. For every entity it samples
 * the current minimum and maximum speed and health from the logarithmic values, then passes them
 * to EnemySphereKitingWarmUp.Initialize along with the size range, the object to chase and the
 * manager.
 */
using UnityEngine;

public class EnemySphereDefensiveKitingWarmUpEntityProperties : IEntityProperties
{
    private FloatLogaritmic _minSpeed;
    private FloatLogaritmic _maxSpeed;
    private IntLogaritmic _health;
    private GameObject _target;
    private DefensiveKitingWarmUpManager _manager;
    private float _maxSphereSize;
    private float _minSphereSize;

    public void SetEntityProperties(GameObject entity)
    {
        // Requires an EnemySphereKitingWarmUp component on the entity, and GetValue runs per
        // spawn, so each sphere takes the values current at that moment.
        entity.GetComponent<EnemySphereKitingWarmUp>().Initialize(_minSpeed.GetValue(), _maxSpeed.GetValue(), _minSphereSize, _maxSphereSize, _health.GetValue(), _target, _manager);
    }

    public EnemySphereDefensiveKitingWarmUpEntityProperties(FloatLogaritmic minSpeed, FloatLogaritmic maxSpeed, float minSize, float maxSize, IntLogaritmic health, GameObject target, DefensiveKitingWarmUpManager manager)
    {
        _minSphereSize = minSize;
        _maxSphereSize = maxSize;
        this._minSpeed = minSpeed;
        this._maxSpeed = maxSpeed;
        this._health = health;
        this._target = target;
        this._manager = manager;
    }

}
