/*
 * Defines the concrete states the AIs use: attacking a target, auto-attacking, casting, and
 * channeling toward the player. Channeling and casting pair up for charged abilities.
 * ChannelingState presses the ability key aimed at the player while walking at them, and
 * CastingState later releases it at the aim handler's destination.
 */
using UnityEngine;

public class AttackState : SimpleState
{
    Actor _target;

    public bool attackExecuted = false;
    public bool attackFinished = false;

    public AttackState(SimpleFiniteStateMachine finiteStateMachine, Actor target) : base(States.Attack)
    {
        this.finiteStateMachine = finiteStateMachine;
        _target = target;

        // Subscribed once, in the constructor. The flags record the attack events and are cleared
        // on each entry.
        finiteStateMachine.Controller.AttackHandler.OnExecutedAttack += ()=>attackExecuted = true;
        finiteStateMachine.Controller.AttackHandler.OnFinishedAttack += ()=>attackFinished = true;
    }

    public override void OnEnter()
    {
        attackExecuted = false;
        attackFinished = false;
        
        Attack();
    }

    private void Attack()
    {
        finiteStateMachine.Controller.ToAttack(_target);
    }
}

public class AttackTargetState : SimpleState
{
    Actor _target;

    public AttackTargetState(SimpleFiniteStateMachine finiteStateMachine, Actor target) : base(States.AutoAttack)
    {
        this.finiteStateMachine = finiteStateMachine;
        _target = target;
    }

    public override void OnEnter()
    {
        ((ChampionController)finiteStateMachine.Controller).EnableAttacking();
        finiteStateMachine.Controller.ToAttack(_target);
    }
}

public class CastingState : SimpleState
{
    protected SpellCasterManager _spellCaster;
    protected BaseAbility _ability;
    protected CasterAimHandler _aimHandler;

    public CastingState(SimpleFiniteStateMachine finiteStateMachine, SpellCasterManager spellCasterManager, CasterAimHandler aimHandler, BaseAbility ability) : base(States.Cast)
    {
        this.finiteStateMachine = finiteStateMachine;
        _spellCaster = spellCasterManager;

        _aimHandler = aimHandler;
        _ability = ability;
    }

    public override void OnEnter()
    {
        // Movement is stopped before the cast data is built from the caster's current position.
        finiteStateMachine.Controller.ToStopMovement(false);
        Cast();
    }

    protected virtual void Cast()
    {
        // A channeling handler is released rather than pressed, which ends the charge that
        // ChannelingState began.
        if (_ability.CasteableInputHandler is ChannelingCastInputHandler)
        {
            _ability.CasteableInputHandler.OnKeyReleasedSmartCast(new CastData(_spellCaster.transform.position, _aimHandler.GetAbilityDestination()));
            return;
        }
        _ability.CasteableInputHandler.OnKeyPressedSmartCast(new CastData(_spellCaster.transform.position, _aimHandler.GetAbilityDestination()));
    }
}

public class ChannelingState : SimpleState
{
    SpellCasterManager _spellCaster;
    BaseAbility _abilityToChannel;
    ChampionController _playerChampionController;

    public ChannelingState(SimpleFiniteStateMachine finiteStateMachine, SpellCasterManager spellCasterManager, BaseAbility abilityToChannel) : base(States.Channeling)
    {
        _spellCaster = spellCasterManager;
        _abilityToChannel = abilityToChannel;
        this.finiteStateMachine = finiteStateMachine;

    }

    public override void OnEnter()
    {
        // Looked up on each entry rather than in the constructor, so it holds whatever the player
        // champion is at that moment.
        _playerChampionController = MobaTrainingParent.GetChampionPlayer();
        StartChanneling();
    }

    public override void OnExit()
    {
        // Halts the walk toward the player that began on entry.
        finiteStateMachine.Controller.ToStopMovement(false);
    }

    void StartChanneling()
    {
        ChannelingCoroutine();
    }

    void ChannelingCoroutine()
    {
        // Presses the key once, aimed from the caster to the player's position at entry, then
        // walks to that same point.
        _abilityToChannel.CasteableInputHandler.OnKeyPressed(new CastData(_spellCaster.transform.position,   _playerChampionController.transform.position));
        finiteStateMachine.Controller.ToWalk(_playerChampionController.transform.position);
    }    
}
