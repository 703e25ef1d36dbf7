/*
 * Runs a melee enemy that attacks its assigned actor once, idles briefly, then dies. Every hit it
 * takes removes one of a fixed number of lives, and its health bar shows what is left. Initialize
 * stores the lives, target and spawner and hooks the death-animation and damage events; Start then
 * builds the attack, idle and die states.
 */
using UnityEngine;

public class ChasingAttackAI : SimpleFiniteStateMachine
{
    private int _maxLives = 3;
    private Actor _actorToChase;
    private int _currentLives;
    private SpawnerBase _spawner;

    private const float TIME_FROM_IDLE_TO_DYING = 0.5f;

    private void Awake()
    {
        _controller = GetComponent<Actor>();
        if (!_controller)
        {
            Debug.LogError(">>>ChasingMinionAI: Couldn't find Actor");
        }
    }

    public void Initialize(Actor actorToChase, IntLogaritmic lives, SpawnerBase spawnerManager)
    {
        _maxLives = lives.GetValue();
        _currentLives = _maxLives;
        _actorToChase = actorToChase;
        _spawner = spawnerManager;
        // The spawner is notified before the object is destroyed at the end of the frame.
        _controller.OnActorFinishedDeadAnimation += () =>
        {
            if (_spawner != null)
            {
                _spawner.OnEntityKilledByPlayer(gameObject);
            }

            Destroy(gameObject);
        };
        _controller.OnActorTookDamage += SubstactLive;
    }

    // The spawner initialises the AI on the frame it makes the actor; the actor's states exist once its Start has run.
    private void Start() => InitStates();

    protected override void InitStates()
    {
        AttackState attack = new AttackState(this, _actorToChase);

        Condition_BoolDelegateCondition attackExecuted = new Condition_BoolDelegateCondition(() => { return attack.attackExecuted; });

        attack.transitions.Add(new Transition("AttackToIdle", "Idle", attackExecuted));
        states.Add(attack);

        IdleState idleState = new IdleState(this);
        // Idle lasts half a second before the die state.
        idleState.transitions.Add(new Transition("IdleToDie", "ToDie", new Condition_Timer(TIME_FROM_IDLE_TO_DYING)));
        states.Add(idleState);

        DieState dieState = new DieState(this, _spawner, 0);
        states.Add(dieState);

        ChangeState(attack.StateName);
    }

    private void SubstactLive(Actor attacker)
    {
        _currentLives--;
        // Health tracks the remaining lives: with max health 300 and 3 lives, one hit leaves 2 *
        // 300 / 3 = 200.
        _controller.SetHealth(_currentLives * _controller.GetMaxHealth() / _maxLives);
    }
}
