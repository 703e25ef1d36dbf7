/*
 * Training base that also finds the scene's HUDWarmUp after the base Awake.
 */
using UnityEngine;

public abstract class WarmupTrainingParent : TrainingParent
{
    protected HUDWarmUp _hudController;


    protected override void Awake()
    {
        base.Awake();
        _hudController = FindObjectOfType<HUDWarmUp>();
    }
}
