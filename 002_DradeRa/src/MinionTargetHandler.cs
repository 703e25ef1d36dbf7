/*
 * Chooses a minion's attack target from an ordered list of priorities and a regularly refreshed
 * view of nearby actors. Initialize builds four priorities, scans once, and starts a repeating
 * timer that rescans allies and enemies within range. Each enemy that enters range is subscribed
 * to, so its attacks on allied champions are logged and the attacker becomes the forced target.
 * Every frame the list is checked from the top, and only a higher-ranked priority may replace the
 * current target. Each target is cleared after TIME_FOR_RESET_TARGET seconds so that priorities
 * are weighed again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MinionTargetHandler : MonoBehaviour
{
    public System.Action<IMinionPriority> OnPriorityChanged;

    /// <summary>
    /// This value passes through EasingUtil.EspaceLolToUni before it becomes the radius of the
    /// overlap sphere.
    /// </summary>
    private const int ACQUISITION_RANGE_IN_LOL_UNITS = 500;

    private const float HEAR_UPDATE_TIME = 0.25f;

    /// <summary>
    /// -1 means no priority is active, so any entry in the list may take over.
    /// </summary>
    private const int DEFAULT_PRIORITY_INDEX_VALUE = -1;

    /// <summary>
    /// Seconds a chosen target is held before it is cleared. It is also the lifetime of each entry
    /// in _recentEnemyAttacks.
    /// </summary>
    private const float TIME_FOR_RESET_TARGET = 2.5f;
    
    private List<Actor> _nearbyAllys = new List<Actor>();
    
    private List<Actor> _nearbyEnemies = new List<Actor>();

    private List<IMinionPriority> _prioritiesList;

    private Actor _actor;

    private CountdownTimerFloat _countdownTimer;

    private Actor _target;

    private int _priorityIndex = DEFAULT_PRIORITY_INDEX_VALUE;

    /// <summary>
    /// Keeps the exact delegate added to each enemy's attack event, so the same instance can be
    /// removed later and an enemy is never subscribed twice.
    /// </summary>
    private readonly Dictionary<Actor, Delegates.VoidActorDelegate> _enemyAttackHandlers = new Dictionary<Actor, Delegates.VoidActorDelegate>();

    /// <summary>
    /// Attacks on allied champions, stamped with Time.time and appended in order, so newer entries
    /// sit later in the list.
    /// </summary>
    private readonly List<(Actor attacker, Actor ally, float time)> _recentEnemyAttacks = new List<(Actor attacker, Actor ally, float time)>();

    public Actor Owner => _actor;

    private void Awake() {
        _countdownTimer = gameObject.AddComponent<CountdownTimerFloat>();
    }

    /// <summary>
    /// Initialize priorities list and first search
    /// </summary>
    public void Initialize(Actor myself) {
        // Order matters here. _actor must be set before CreatePriorities passes it on, and the
        // first scan must fill the lists before CheckPriorityList reads them. Initialize must also
        // run before the first Update, which reads _prioritiesList.
        _actor = myself;
        CreatePriorities();
        HandleNearActors();
        CheckPriorityList();
        
        _countdownTimer.StartTimer(HEAR_UPDATE_TIME, false);
        // The callback restarts the timer itself, so rescans repeat for the life of the component.
        // The first rescan comes one period after Initialize.
        _countdownTimer.OnFinishTimer += () => {
            HandleNearActors();
            _countdownTimer.StartTimer(HEAR_UPDATE_TIME, false);
        };
    }

    void Update()
    {
        // Check if current target died or is no longer an enemy
        if (_target != null && !_nearbyEnemies.Contains(_target)) {
            // ResetData also returns the index to -1, so the check below may choose from the whole
            // list in this same frame.
            ResetData();
        }

        CheckPriorityList();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        UnsubscribeFromEnemyEvents();
    }

    /// <summary>
    /// Call for priority updates
    /// </summary>
    private void CheckPriorityList() {
        for (int i = 0; i < _prioritiesList.Count; i++) {
            // Example: with index 2 active, only priorities 0 and 1 are tried, so an ally-attack
            // entry can replace a closest-minion target but not the reverse. With index -1, all
            // four are tried and the first valid hit wins.
            if (_priorityIndex == DEFAULT_PRIORITY_INDEX_VALUE || i < _priorityIndex) {
                if(_prioritiesList[i].CheckPriority(out Actor target)) {
                    if (target != null && target.GetState() != ActorStates.Dead) {
                        _priorityIndex = i;
                        OnPriorityChanged?.Invoke(_prioritiesList[_priorityIndex]);
                        _target = target;
                        OnSetNewTarget?.Invoke(_target);
                        
                        if (resetCoroutine != null) {
                            StopCoroutine(resetCoroutine);
                        }

                        // Restarting the coroutine gives every new target a full hold before it is
                        // weighed again.
                        resetCoroutine = StartCoroutine(ResetTargetHandlerDataCoroutine());
                        return;
                    }
                }
            }
        }
    }

    private Coroutine resetCoroutine;

    /// <summary>
    /// Set the target in null after certain time to re-evaluate priorities
    /// </summary>
    private IEnumerator ResetTargetHandlerDataCoroutine() {
        yield return new WaitForSeconds(TIME_FOR_RESET_TARGET);

        // Clearing and then checking at once lets the same target or a lower-ranked one be chosen
        // again after the hold.
        ResetData();
        CheckPriorityList();
    }

    public Delegates.VoidActorDelegate OnSetNewTarget;

    /// <summary>
    /// Reset target and priority index, also call to clear coroutine
    /// </summary>
    public void ResetData() {
        // A dead owner keeps its last target and index.
        if (_actor.GetState() == ActorStates.Dead) {
            return;
        }

        _target = null;
        _priorityIndex = DEFAULT_PRIORITY_INDEX_VALUE;
        if (resetCoroutine != null) {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }
    }

    /// <summary>
    /// Create priorities
    /// </summary>
    private void CreatePriorities() {
        // List order is the ranking: enemy champions attacking allied champions, then enemy
        // minions attacking allied champions, then the closest enemy minion, then the closest
        // enemy champion.
        _prioritiesList = new List<IMinionPriority> {
            new Priority_AllyAttacked(this, typeof(ChampionController), typeof(ChampionController)),
            new Priority_AllyAttacked(this, typeof(MinionController), typeof(ChampionController)),
            new Priority_ClosestEnemy(this, typeof(MinionController), _actor),
            new Priority_ClosestEnemy(this, typeof(ChampionController), _actor),
        };
    }

    /// <summary>
    /// Check near actors
    /// </summary>
    private void HandleNearActors() {
        List<Actor> allysDetected = new List<Actor>();
        List<Actor> enemiesDetected = new List<Actor>();

        // An actor with several colliders can show up here more than once. UpdateList's Contains
        // checks keep the stored lists free of duplicates. An actor that passes both team checks
        // counts only as an ally.
        Collider[] collidersDetected = Physics.OverlapSphere(gameObject.transform.position, EasingUtil.EspaceLolToUni(ACQUISITION_RANGE_IN_LOL_UNITS));
        foreach(Collider col in collidersDetected) {
            if(col.TryGetComponent(out Actor actor)) {

                bool isAlly = TargetValidationHelper.CheckTeam(actor, _actor, TargetTeam.Ally);
                bool isEnemy = TargetValidationHelper.CheckTeam(actor, _actor, TargetTeam.Enemy);

                if (isAlly) {
                    allysDetected.Add(actor);
                }
                else if (isEnemy) {
                    enemiesDetected.Add(actor);
                }
            } 
        }

        UpdateList(_nearbyAllys, allysDetected, false);
        UpdateList(_nearbyEnemies, enemiesDetected, true);
    }

    /// <summary>
    /// Generic method to update list and manage subscriptions.
    /// </summary>
    private void UpdateList(List<Actor> existingList, List<Actor> newList, bool isEnemyList) {
        // Remove old actors that are no longer in the new list
        for (int i = existingList.Count - 1; i >= 0; i--)
        {
            // The loop walks backwards so that RemoveAt does not shift entries it has not yet
            // visited. Enemies that leave are unsubscribed before they are removed.
            if (!newList.Contains(existingList[i]))
            {
                if (isEnemyList)
                {
                    UnsubscribeFromEnemy(existingList[i]);
                }

                existingList.RemoveAt(i);
            }
        }

        // Add new actors not present in the old list
        foreach (var actor in newList)
        {
            if (!existingList.Contains(actor))
            {
                existingList.Add(actor);
                if (isEnemyList)
                {
                    SubscribeToEnemy(actor);
                }
            }
        }
    }

    /// <summary>
    /// Subscribe to enemy's attack event if it has a handler.
    /// </summary>
    private void SubscribeToEnemy(Actor enemy) {
        if (enemy == null || enemy == _actor) {
            return;
        }

        AttackHandler attackHandler = enemy.GetComponent<AttackHandler>();
        // When the GameObject has no AttackHandler component, a champion falls back to its
        // AttackHandler property.
        if (attackHandler == null) {
            if (enemy is ChampionController champ) {
                attackHandler = champ.AttackHandler;
            }
            else if (enemy is MinionController minion) {
                attackHandler = minion.GetComponent<AttackHandler>();
            }
        }

        if (!(attackHandler != null && !_enemyAttackHandlers.ContainsKey(enemy))) {
            return;
        }
        
        // Create a delegate that forwards the enemy and target to our handler.
        void Handler(Actor targetBeingAttacked) {
            OnEnemyAttackedTarget(enemy, targetBeingAttacked);
        }

        _enemyAttackHandlers[enemy] = Handler;
        attackHandler.OnExecutedAttackTarget += Handler;
    }

    /// <summary>
    /// Unsubscribe from enemy's attack event.
    /// </summary>
    private void UnsubscribeFromEnemy(Actor enemy) {
        if (enemy == null) {
            return;
        }

        // Only enemies subscribed here have a delegate to remove. The handler is then looked up
        // the same way as in SubscribeToEnemy.
        if (!_enemyAttackHandlers.TryGetValue(enemy, out Delegates.VoidActorDelegate handler)) {
            return;
        }
        
        AttackHandler attackHandler = enemy.GetComponent<AttackHandler>();
        if (attackHandler == null) {
            if (enemy is ChampionController champ) {
                attackHandler = champ.AttackHandler;
            }
            else if (enemy is MinionController minion) {
                attackHandler = minion.GetComponent<AttackHandler>();
            }
        }

        if (attackHandler != null) {
            attackHandler.OnExecutedAttackTarget -= handler;
        }

        _enemyAttackHandlers.Remove(enemy);
    }

    /// <summary>
    /// Unsubscribe from all enemy events.
    /// </summary>
    private void UnsubscribeFromEnemyEvents()
    {
        // ToList takes a copy because UnsubscribeFromEnemy removes entries from the map during the
        // loop.
        foreach (var kvp in _enemyAttackHandlers.ToList())
        {
            UnsubscribeFromEnemy(kvp.Key);
        }
        _enemyAttackHandlers.Clear();
    }

    /// <summary>
    /// Called when an enemy has executed an attack on a target.
    /// </summary>
    /// <param name="enemyAttacker">The enemy that executed the attack.</param>
    /// <param name="targetBeingAttacked">The target of the attack.</param>
    private void OnEnemyAttackedTarget(Actor enemyAttacker, Actor targetBeingAttacked) {
        if (enemyAttacker == null || targetBeingAttacked == null) {
            return;
        }
        
        if (_actor == null || _actor.GetState() == ActorStates.Dead) {
            return;
        }

        // Only attacks on allied champions are logged. Attacks on allied minions are ignored.
        if (!(targetBeingAttacked is ChampionController)) {
            return;
        }

        if(!TargetValidationHelper.CheckTeam(targetBeingAttacked, _actor, TargetTeam.Ally)) {
            return;
        }
        
        _recentEnemyAttacks.Add((enemyAttacker, targetBeingAttacked, Time.time));
        // Old entries are pruned on each add. For example, at Time.time 10, an entry logged at 7.4
        // is removed.
        _recentEnemyAttacks.RemoveAll(a => Time.time - a.time > TIME_FOR_RESET_TARGET);

        // The running hold is stopped before anything else. If the attacker below is not forced,
        // no reset coroutine is left running.
        if (resetCoroutine != null) {
            StopCoroutine(resetCoroutine);
        }
        
        if (_nearbyEnemies.Contains(enemyAttacker) && enemyAttacker.GetState() != ActorStates.Dead) {
            // A champion attacker maps to index 0 and any other attacker to index 1, matching the
            // two ally-attack priorities. The forced target replaces the current one whatever its
            // rank.
            int priority = (enemyAttacker is ChampionController) ? 0 : 1;
            ForceTarget(enemyAttacker, priority);
        }
    }

    private void ForceTarget(Actor forced, int priority) {
        _target = forced;
        _priorityIndex = priority;
        OnSetNewTarget?.Invoke(_target);
        
        if (_prioritiesList != null && _prioritiesList.Count > 0) {
            // Clamp keeps the index inside the list bounds before the priority is reported.
            OnPriorityChanged?.Invoke(_prioritiesList[Mathf.Clamp(_priorityIndex, 0, _prioritiesList.Count-1)]);
        }

        resetCoroutine = StartCoroutine(ResetTargetHandlerDataCoroutine());
    }

    public bool IsTargetAvailable() {
        if (_target == null) {
            return false;
        }

        // True only while the target is still in the latest scan's enemy list.
        return _nearbyEnemies.Contains(_target);
    }

    public bool AnyTargetAvailable() {
        // Returns true when at least one enemy is nearby.
        return _nearbyEnemies.Count > 0;
    }

    public Actor GetTarget() {
        return _target;
    }

    public List<Actor> GetNearbyEnemies() {
        // Returns the live list, which the next rescan changes in place.
        return _nearbyEnemies;
    }

    public List<Actor> GetNearbyAllys() {
        return _nearbyAllys;
    }

    /// <summary>
    /// Scans the log newest first. It returns the latest attacker that is still an enemy, whose
    /// victim is still an ally, that matches the type filters, and that is still nearby and alive.
    /// A null filter is skipped, and subclasses pass a filter.
    /// </summary>
    public bool TryGetRecentAggroCandidate(System.Type attackerType, System.Type allyType, out Actor target)
    {
        target = null;
        // remove expired entries, then iterate newest-first
        _recentEnemyAttacks.RemoveAll(a => Time.time - a.time > TIME_FOR_RESET_TARGET);
        for (int i = _recentEnemyAttacks.Count - 1; i >= 0; i--)
        {
            var entry = _recentEnemyAttacks[i];
            var attacker = entry.attacker;
            var allyVictim = entry.ally;
            if (attacker == null || allyVictim == null) continue;

            // Re-validate current state
            if (!TargetValidationHelper.CheckTeam(attacker, _actor, TargetTeam.Enemy)) continue;
            if (!TargetValidationHelper.CheckTeam(allyVictim, _actor, TargetTeam.Ally)) continue;

            // Type checks
            var attackerRuntimeType = attacker.GetType();
            var allyRuntimeType = allyVictim.GetType();
            if (attackerType != null && !attackerType.IsAssignableFrom(attackerRuntimeType)) continue;
            if (allyType != null && !allyType.IsAssignableFrom(allyRuntimeType)) continue;

            // Must still be nearby & alive
            if (_nearbyEnemies.Contains(attacker) && attacker.GetState() != ActorStates.Dead)
            {
                target = attacker;
                return true; // latest matching entry
            }
        }
        return false;
    }
}

/// <summary>
/// Check for attackers who attacked allies
/// </summary>
public class Priority_AllyAttacked : IMinionPriority {
    private readonly System.Type _actorAttackerType;

    private readonly System.Type _actorAllyType;

    private readonly MinionTargetHandler _minionTargetHandler;

    /// <summary>
    /// attackerType filters the logged attacker, and allyType filters the attacked ally.
    /// </summary>
    public Priority_AllyAttacked(MinionTargetHandler targetHandler, System.Type attackerType, System.Type allyType) {
        _actorAttackerType = attackerType;
        _actorAllyType = allyType;
        _minionTargetHandler = targetHandler;
    }

    public bool CheckPriority(out Actor target) {
        // Delegate to handler (which still performs explicit type & list validations)
        return _minionTargetHandler.TryGetRecentAggroCandidate(_actorAttackerType, _actorAllyType, out target);
    }

    public System.Type GetAttackerType() {
        return _actorAttackerType;
    }
}

/// <summary>
/// Check by priority of nearest actor type (Minion, Champion)
/// </summary>
public class Priority_ClosestEnemy : IMinionPriority {
    /// <summary>
    /// Holds the handler's enemy list only for the current check.
    /// </summary>
    private List<Actor> _enemies;

    private readonly System.Type _actorAttackerType;
    
    private readonly Actor _myself;
    
    private readonly MinionTargetHandler _minionTargetHandler;

    public Priority_ClosestEnemy(MinionTargetHandler targetHandler, System.Type attackerType, Actor myself) {
        _actorAttackerType = attackerType;
        _myself = myself;
        _minionTargetHandler = targetHandler;
    }

    /// <summary>
    /// Picks the nearest living enemy of the configured type, skipping nulls and the owner. On a
    /// tie the earlier entry is kept, because only a strictly smaller distance replaces the current
    /// choice.
    /// </summary>
    public bool CheckPriority(out Actor target) {
        target = null;

        _enemies = _minionTargetHandler.GetNearbyEnemies();
        if (_enemies == null || _enemies.Count == 0) {
            return false;
        }

        float closestDistance = float.PositiveInfinity;
        Actor closestActor = null;

        foreach (Actor forEnemy in _enemies) {
            if (forEnemy == null) { 
                continue; 
            }
            if (forEnemy == _minionTargetHandler.Owner) { 
                continue; 
            }
            if (forEnemy.GetState() == ActorStates.Dead) { 
                continue; 
            }
            
            bool isTargetOfType =_actorAttackerType.IsInstanceOfType(forEnemy);
            if(isTargetOfType == false) { 
                continue; 
            }
            
            float currentDistance = Vector3.Distance(forEnemy.transform.position, _myself.transform.position);
            if (!(currentDistance < closestDistance)) {
                continue;
            }
            
            closestDistance = currentDistance;
            closestActor = forEnemy;
        }

        target = closestActor;

        return target != null;
    }

    public System.Type GetAttackerType() {
        return _actorAttackerType;
    }
}
