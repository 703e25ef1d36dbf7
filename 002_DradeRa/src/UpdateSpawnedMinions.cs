/*
 * Keeps the shared ally and enemy minion lists current. On its first start it fills both lists
 * from tagged scene objects, finds the wave controller and subscribes to both spawners. Each
 * spawned minion is then added by tag and removed again through a death handler of its own. Later
 * starts return early, and the task succeeds only once the wave controller has been found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

public class UpdateSpawnedMinions : Action
{
    WaveController waveController;
    MinionSpawner allySpawner;
    MinionSpawner enemySpawner;

    public SharedMinionControllerList EnemyMinions;
    public SharedMinionControllerList AllyMinions;

    List<MinionController> enemyMinions => EnemyMinions.Value;
    List<MinionController> allyMinions => AllyMinions.Value;

    /// <summary>
    /// Holds each minion's death handler, keyed by minion, until that minion dies.
    /// </summary>
    private readonly Dictionary<MinionController, Delegates.VoidVoidDelegate> deathHandlers =
        new Dictionary<MinionController, Delegates.VoidVoidDelegate>();

    public override void OnStart()
    {
        // The wave controller doubles as an initialized flag, so the spawner events are subscribed
        // only once.
        if (waveController != null) return;

        InitialSearch();

        waveController = Object.FindObjectOfType<WaveController>();
        allySpawner = waveController.AllySpawner;
        enemySpawner = waveController.EnemySpawner;

        allySpawner.OnActorSpawner += HandleActorSpawned;
        enemySpawner.OnActorSpawner += HandleActorSpawned;
    }

    void InitialSearch()
    {
        // The lists are cleared before the scene search so entries are not duplicated; both shared
        // lists must already exist.
        enemyMinions.Clear();
        allyMinions.Clear();

        foreach (var go in GameObject.FindGameObjectsWithTag("Enemies"))
        {
            if (go.TryGetComponent<MinionController>(out var c))
                enemyMinions.Add(c);
        }

        foreach (var go in GameObject.FindGameObjectsWithTag("Allies"))
        {
            if (go.TryGetComponent<MinionController>(out var c))
                allyMinions.Add(c);
        }
    }

    void HandleActorSpawned(Actor actor)
    {
        if (actor == null) return;
        if (!actor.TryGetComponent<MinionController>(out var minion)) return;

        // Track
        if (minion.CompareTag("Enemies"))
        {
            enemyMinions.Add(minion);
        }
        else if (minion.CompareTag("Allies"))
        {
            allyMinions.Add(minion);
        }

        // The handler is declared before it is assigned so the lambda can unsubscribe itself.
        Delegates.VoidVoidDelegate handler = null;
        handler = () =>
        {
            // untrack
            RemoveMinion(minion);

            // unsubscribe
            actor.OnActorDead -= handler;

            // forget
            deathHandlers.Remove(minion);
        };
        actor.OnActorDead += handler;
        deathHandlers[minion] = handler;
    }

    void RemoveMinion(MinionController minion)
    {
        // Remove returns true when the minion was found, so the ally list is searched only when
        // the minion was not an enemy.
        if (enemyMinions.Remove(minion))
        {
            return;
        }

        allyMinions.Remove(minion);
    }

    public override TaskStatus OnUpdate()
    {
        return waveController != null ? TaskStatus.Success : TaskStatus.Failure;
    }
}
