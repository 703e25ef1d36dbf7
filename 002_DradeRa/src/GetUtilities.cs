/*
 * Finds the scene's WaveController and publishes a WaveUtilities built from its ally and enemy
 * spawners. The object is built once per task instance and reused on later starts.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Getters")]
public class GetUtilities : Action
{
    [Header("Output")] public SharedWaveUtilities Utilities;

    private WaveUtilities _utility;
    private WaveController _waveController;

    public override void OnStart()
    {
        // After one successful build, later starts skip the scene search.
        if (_utility != null)
            return;
        _waveController = FindObjectOfType<WaveController>();
        // When no controller is found, _utility stays null, so the next start searches again.
        if (_waveController == null)
        {
            Debug.LogError(">>>BehaviorTree: Could not find WaveController!");
            return;
        }
        _utility = new WaveUtilities(new[] { _waveController.AllySpawner, _waveController.EnemySpawner });
        Utilities.Value = _utility;
    }

    public override TaskStatus OnUpdate()
    {
        if (_waveController == null)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
