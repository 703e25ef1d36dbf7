/*
 * Holds the standard laning settings that the manager's CacheConfig reads: the enemy behavior tree
 * definition, the flash cooldown and the minion wave setup.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class LainingPhaseMicrogameSO : TrainingParentSO
{
    public StandardDefinition TrainingDefinition = new() { trainingDuration = 100000 };
    public ComplexTraderBTDefinition definitionInstance = new ComplexTraderBTDefinition();

    public float FlashCooldown = 20f;

    public MinionWaveDefinition wave = new()
    {
        minionHealth = 100,
        wavesFrequency = 25,
        friendsLimit = 100,
        enemyVisualTimeTotal = 180f,
        enemyVisualTimeOn = 180f
    };
}
