/*
 * Stationary attacker that runs its own three-value state loop in Update. While idle it searches
 * for a target; while attacking it keeps the aim line on that target and fires whenever the attack
 * cooldown has passed. SelectNewTarget scans opposing tagged objects for living minions in range,
 * prefers siege minions, and lets enemy towers fall back to the player champion. DealDamage and
 * SelectNewTarget share the newAttack flag and attackTimer, which together gate when the next
 * attack may spawn.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class TowerController : Actor {
    public enum States {
        Idle,
        Dead,
        Attack
    }

    public Renderer attackArea;
    public LineRenderer line;
    /// <summary>
    /// Time.time of the last spawned attack or dealt damage; the cooldown is measured from this
    /// value.
    /// </summary>
    private float attackTimer;
    /// <summary>
    /// Set when a target is chosen or damage is dealt, and cleared when an attack spawns, so each
    /// arming allows at most one attack.
    /// </summary>
    private bool                newAttack;
    private States              state;
    private Actor target;

    protected override void Start() {
        base.Start();
        outline.UpdateMaterialProperties();
        outline.enabled = false;
        attackArea.material.color = tag == ALLIES_TAG ? new Color(0.7490196f, 0.9960784f, 1f, 0.5f) : new Color(1f, 0.8313726f, 0.4941176f, 0.5f);
    }


    protected override void Update() {
        if (state != States.Dead)
            switch (state) {
                case States.Idle:
                    target = SelectNewTarget();
                    if (target) {
                        state = States.Attack;
                        attackArea.gameObject.SetActive(true);
                        line.gameObject.SetActive(true);
                    }
                    break;
                case States.Attack:
                    // The target is dropped when destroyed, dead or out of range. This check uses
                    // true distance, while selection compares squared distance against the squared
                    // range.
                    if (target == null || target.GetState() == ActorStates.Dead || Vector3.Distance(transform.position, target.transform.position) > GetGameplayAttackRange()) {
                        target = SelectNewTarget();
                        if (target == null) {
                            state = States.Idle;
                            attackArea.gameObject.SetActive(false);
                            line.gameObject.SetActive(false);
                        }
                    } else {
                        Vector3 pos = target.GetBodyTransform().position;
                        line.SetPosition(1, transform.InverseTransformPoint(pos));
                        // Fires only when armed and at least one attack duration has passed since
                        // attackTimer. For example, a 1.2 s duration and a last attack at 10.0 s
                        // allow the next one at 11.2 s or later.
                        if (newAttack && GetAttackDuration() <= Time.time - attackTimer) {
                            // Layer 0 is the layer VisibilityHandler uses for visible actors, so
                            // this sound plays only while the tower is shown.
                            if (gameObject.layer == 0) {
                                AudioManager.instance.PlayEffectDown(5);
                            }

                            newAttack = false;
                            attackTimer = Time.time;
                            _targetToAttack = target;
                            SpawnAttack();
                        }
                    }

                    break;
            }
    }

    private Actor SelectNewTarget() {
        Actor bestTarget = null;
        Actor possibleTarget = null;
        GameObject[] enemies;
        // The tower's own tag selects the opposing tag; any other tag logs a warning and yields no
        // target.
        switch (tag) {
            case ALLIES_TAG:
                enemies = GameObject.FindGameObjectsWithTag(ENEMIES_TAG);
                break;
            case ENEMIES_TAG:
                enemies = GameObject.FindGameObjectsWithTag(ALLIES_TAG);
                break;
            default:
                Debug.LogWarning($">>> Actor {name} tag is {tag} ");
                return null;
        }

        // Squared range, compared against squared distances below; for example, a range of 7.5
        // gives 56.25.
        float maxDistance = GetGameplayAttackRange() * GetGameplayAttackRange();
        float finalDist = float.MaxValue;
        float dist;
        Vector3 myPos = transform.position;
        const string SIEGE_KEY = "MINION.SIEGE";
        bool siegeLocked = false;

        // Target lock rules:
        // 1. Ignore anything outside attack range.
        // 2. Otherwise keep the closest target, except siege minions always win.
        foreach (GameObject enemy in enemies) {
            dist = Vector3.SqrMagnitude(myPos - enemy.transform.position);

            // Only objects carrying a MinionController qualify in this loop; the champion is
            // considered afterwards.
            possibleTarget = enemy.GetComponent<MinionController>();

            if (possibleTarget == null || dist > maxDistance || possibleTarget.GetState() == ActorStates.Dead) {
                continue;
            }

            // Once a siege minion holds the lock, only a nearer siege minion can replace it.
            if (siegeLocked) {
                if (possibleTarget.GetKeyName() != SIEGE_KEY || dist >= finalDist) {
                    continue;
                }
               
                bestTarget = possibleTarget;
                finalDist = dist;
                continue;
            }

            // Without a lock, a nearer target wins, and it sets the lock if it is a siege minion.
            if (dist < finalDist) {
                siegeLocked = possibleTarget.GetKeyName() == SIEGE_KEY;
                bestTarget = possibleTarget;
                finalDist = dist;
                continue;
            }

            // A farther siege minion still takes over from a non-siege choice and sets the lock.
            // For example, with a minion at squared distance 9 and then a siege minion at 25, the
            // siege minion is chosen.
            if (possibleTarget.GetKeyName() != SIEGE_KEY) {
                continue;
            }
           
            siegeLocked = true;
            bestTarget = possibleTarget;
            finalDist = dist;
        }

        // Only enemy towers fall back to the player, and only when no minion qualified. In that
        // case finalDist is still float.MaxValue, so the dist < finalDist test always passes.
        if (tag == ENEMIES_TAG && bestTarget == null) {
            GameObject player = GameObject.FindGameObjectWithTag(PLAYER_TAG);
            if (player) {
                // Unlike the minion loop, this compares plain distance against the plain range.
                dist = Vector3.Distance(myPos, player.transform.position);
                if (dist <= GetGameplayAttackRange() && dist < finalDist) {
                    possibleTarget = player.GetComponent<ChampionController>();
                    if (possibleTarget.GetState() != ActorStates.Dead) {
                        bestTarget = possibleTarget;
                    }
                }
            }
        }

        // Finding a target arms the next attack.
        if (bestTarget != null)
            newAttack = true;

        return bestTarget;
    }

    public override AttackResult DealDamage(Actor targetToDamage, float damage) {
        AttackResult attackResult = new AttackResult();
        // Damage goes through the base actor only while the tower is not dead. Either way, the
        // attack is rearmed and the cooldown restarts from now.
        if (state != States.Dead) {
            attackResult = base.DealDamage(targetToDamage, damage);
            // A kill within the player champion's vision range plays a sound.
            if (attackResult.isDead) {
                ChampionController player = MobaTrainingParent.GetChampionPlayer();
                if (Vector3.Distance(targetToDamage.transform.position, player.transform.position) <= player.GetVisionRange()) {
                    AudioManager.instance.PlayEffectDown(6);
                }
            }
        }

        // Resetting the timer here means the next cooldown counts from the moment damage lands,
        // not from when the attack spawned.
        newAttack = true;
        attackTimer = Time.time;

        return attackResult;
    }

    private void Dead() {
        Destroy(GetComponent<CapsuleCollider>());
        Destroy(attackArea.gameObject);
        Destroy(line.gameObject);
        HideAllCanvasElements();

        if (TryGetComponent(out Destructible destructible)) {
            StartCoroutine(DestructibleCoroutine(destructible));
        } else {
            DestroyGameObject();
        }
    }

    private IEnumerator DestructibleCoroutine(Destructible destructible) {
        destructible.enabled = true;
        while (destructible) {
            yield return null;
        }

        DestroyGameObject();
    }

    public void InitTower(string name, ActorSO actorSO, bool isImmune) {
        SetActor(actorSO);
        InitActor(name: name);
        this.isImmune = isImmune;
        // The range indicator is scaled to twice the attack range, so its diameter spans the full
        // range on both sides; for example, a range of 7 gives a scale of 14.
        attackArea.transform.localScale = Vector3.one * (actorSO.attackRange * 2);
    }
}
