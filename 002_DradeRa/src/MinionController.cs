/*
 * A minion actor that can delay its own death by a short grace window. TakeDamage applies the hit.
 * When health reaches zero, the minion dies at once through Death, unless health before the hit
 * was already at or under 35% of starting health. In that case health is pinned at 1 and
 * DelayDeathByGrace starts. Champions that land further zero-health hits during the window are
 * queued. When the window ends, the latest queued champion, or else the original attacker, gets
 * the death result through ActorLastHit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinionController : Actor
{
    public bool epic = false;

    [SerializeField] 
    private MinionScriptableObject _minionData;

    private List<ChampionController> champsWhoTriedToLastHit = new List<ChampionController>();

    private const float gracePeriodTime = 0.066f; //One frame at 15 fps

    private Coroutine gracePeriodCoroutine = null;

    /// <summary>
    /// Starting health, captured in Start after base.Start has run. It is the base of the
    /// low-health threshold.
    /// </summary>
    private int _initialHealth;

    private int _previousHealth;

    protected override void Awake()
    {
        base.Awake();
        outline = GetComponentInChildren<Outline>();
        outline.enabled = false;
    }

    protected override void Start()
    {
        base.Start();
        outline.UpdateMaterialProperties();
        _initialHealth = resolvedActorSO.health;
    }

    public void InitMinion(string name, ActorSO actorSO) {
        this.SetActor(actorSO);
        this.InitActor(name, true);
        this.BuffManager.ApplyBuff("MinionDamageBuff", this.name);
        CanvasUIElementsSpawner.instance.AddAggroVisualizer(this);
    }

    public override AttackResult TakeDamage(Actor attacker, float damage) {
        AttackResult attackResult = new AttackResult() {
            attackerName = attacker.GetKeyName(),
            target = this
        };

        if (isImmune) {
            return attackResult;
        }

        if (GetState() == ActorStates.Dead) {
            attackResult.isDead = true;
            return attackResult;
        }

        _previousHealth = resolvedActorSO.health;
        AddHealth(-GetHealthLoss((int)damage));
        attackResult.damage = (int)damage;

        TookDamage(attacker);

        if (resolvedActorSO.health == 0) {
            // Example: a starting health of 100 gives a threshold of 35. A hit from 60 to 0 kills
            // at once, while a hit from 30 to 0 enters the grace path.
            if (!PreviousHealthBelowPercentage()) {
                attackResult = Death(attacker);
            } else {
                // A window is already running. Only champion attackers are queued, and this result
                // carries no death.
                if (gracePeriodCoroutine != null) {
                    ChampionController champController = attacker as ChampionController;
                    if (champController != null) {
                        champsWhoTriedToLastHit.Add(champController);    
                    }
                    return attackResult;
                }
                // Health is held at 1 while the window runs. The kill itself is resolved when the
                // coroutine calls Death.
                resolvedActorSO.health = 1;
                gracePeriodCoroutine = StartCoroutine(DelayDeathByGrace(attacker));
            }

        }

        return attackResult;
    }

    /// <summary>
    /// Builds a fresh result marked as a dead last hit, carrying the minion's gold value. ToDie and
    /// the killed-by event run first.
    /// </summary>
    private AttackResult Death(Actor attacker) {
        AttackResult attackResult = new AttackResult {
            attackerName = attacker.GetKeyName()
        };

        ToDie();
        ActorKilledByActorEvent(this, attacker);
        attackResult.isDead = true;
        attackResult.isLastHit = true;
        attackResult.gold = GetGoldValue();
        attackResult.target = this;
        return attackResult;
    }

    /// <summary>
    /// After the window, the most recently queued champion replaces the original attacker. The
    /// queue and the coroutine handle are then reset, so a later zero-health hit can open a new
    /// window.
    /// </summary>
    private IEnumerator DelayDeathByGrace(Actor attacker) {
        yield return new WaitForSeconds(gracePeriodTime);

        if (champsWhoTriedToLastHit.Count > 0) {
            attacker = champsWhoTriedToLastHit[champsWhoTriedToLastHit.Count - 1];
        }
        
        AttackResult attackResult = Death(attacker);
        attacker.ActorLastHit(attackResult);
        champsWhoTriedToLastHit = new List<ChampionController>();
        gracePeriodCoroutine = null;
    }

    private bool PreviousHealthBelowPercentage(float percentage = 0.35f) {
        float thresholdHealth = _initialHealth * percentage;

        return _previousHealth <= thresholdHealth;
    }

    public MinionSO GetMinionSO()
    {
        return _minionData.GetMinionSO();
    }
}
