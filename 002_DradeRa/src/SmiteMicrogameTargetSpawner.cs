/*
 * Spawns the smite microgame target and wires its received-ability, death and
 * end-of-death-animation events to the manager. After a failed round it holds a living target
 * immune for a second, then asks the manager for the next round. InitializeSpawner must run first,
 * because it stores the manager and the health and threshold values.
 */
using System.Collections;
using UnityEngine;

public class SmiteMicrogameTargetSpawner : MonoBehaviour
{
    private SmiteMicrogameManager _manager;
    
    private IntLogaritmic _targetThreshold;
    private IntLogaritmic _targetMaxHealth;

    [SerializeField] private Transform _spawnPoint;
    [SerializeField] private GameObject _nashorPrefab;
    [SerializeField] private SmiteMicrogameTarget _nashor;
    [SerializeField] private ActorScriptableObject _nashorSO; 

    public void InitializeSpawner(IntLogaritmic threshold, IntLogaritmic maxHealth, SmiteMicrogameManager manager)
    {
        _targetThreshold = threshold;
        _targetMaxHealth = maxHealth;
        _manager = manager;
        
        // Spawns the first target at once. Later targets come from the manager's NextRound.
        InstantiateTarget();
    }

    public void InstantiateTarget()
    {
        var instance = Instantiate(_nashorPrefab, _spawnPoint.position, _spawnPoint.rotation)
            .GetComponent<SmiteMicrogameTarget>();
        // Max health and threshold are read fresh on every spawn.
        instance.Initialize(_nashorSO.GetActorSO(), _targetMaxHealth.GetValue(), _targetThreshold.GetValue());
        instance.OnActorReceivedAbility += _manager.CheckDamageSource;
        instance.OnActorDead += _manager.CheckSpellCasted;
        instance.OnActorFinishedDeadAnimation += _manager.NextRound;
        // Replaces the reference, so GetTarget returns the new target from here on.
        _nashor = instance;
    }

    public IEnumerator DestroyTarget()
    {
        // A dead target is skipped, because its finished death animation already calls NextRound.
        if (_nashor.GetState() is not ActorStates.Dead)
        {
            yield return new WaitForEndOfFrame();
            _nashor.SetImmune(true);
            yield return new WaitForSeconds(1);
            _manager.NextRound();
        }

        yield return null;
    }

    public SmiteMicrogameTarget GetTarget()
    {
        return _nashor;
    }
}
