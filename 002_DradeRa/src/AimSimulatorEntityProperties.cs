/*
 * Gives each spawned aim-simulator target a lifespan and a speed drawn between a minimum and a
 * maximum. One constructor wraps plain numbers in FloatLogaritmic; the other takes them
 * ready-made.
 */
using UnityEngine;

public class AimSimulatorEntityProperties : IEntityProperties
{
    private AimWarmUp2Manager manager;
    private FloatLogaritmic entitySpeedMin;
    private FloatLogaritmic entitySpeedMax;
    private FloatLogaritmic entityLifeSpan;

    public AimSimulatorEntityProperties (AimWarmUp2Manager aimWarmUp2Manager, RangeValues targetSpeedRange, float targetLifeSpan)
    {
        this.manager = aimWarmUp2Manager;
        this.entitySpeedMin = new FloatLogaritmic(targetSpeedRange.Min);
        this.entitySpeedMax = new FloatLogaritmic(targetSpeedRange.Max);
        this.entityLifeSpan = new FloatLogaritmic(targetLifeSpan);
    }

    public AimSimulatorEntityProperties (AimWarmUp2Manager aimWarmUp2Manager, FloatLogaritmic targetSpeedMin, FloatLogaritmic targetSpeedMax, FloatLogaritmic targetLifeSpan)
    {
        this.manager = aimWarmUp2Manager;
        this.entitySpeedMin = targetSpeedMin;
        this.entitySpeedMax = targetSpeedMax;
        this.entityLifeSpan = targetLifeSpan;
    }

    public void SetEntityProperties(GameObject entity)
    {
        // Random.Range on floats can return either bound, so the speed lies within min..max
        // inclusive.
        float entitySpeed = UnityEngine.Random.Range(entitySpeedMin.GetValue(), entitySpeedMax.GetValue());
        // The same manager is passed as both the first and the last argument.
        entity.GetComponent<AimSimulatorTarget>().InitializeTarget(manager, entityLifeSpan.GetValue(), entitySpeed, manager);
    }
}
