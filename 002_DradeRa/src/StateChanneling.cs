/*
 * Channels a casteable before its cast; ChannelingProperties says whether the actor may move and
 * how long the channel may last. On entry the elapsed time resets and the casteable's channel
 * starts. Each update pushes the elapsed time to the channel and refreshes the ability indicators,
 * and passing the maximum time interrupts the channel and puts the casteable on cooldown. Only
 * Dead or Casting may follow it. Exiting always reports the channel as expired to the spell caster
 * and stops any indicator on its input controller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Immutable pair of settings read by StateChanneling: the move permission and the maximum channel
/// length in seconds.
/// </summary>
public struct ChannelingProperties
{
    public readonly bool CanMoveWhileChanneling;
    public readonly float MaxChannelTime;

    public ChannelingProperties(bool moveWhileChanneling, float channelTime)
    {
        CanMoveWhileChanneling = moveWhileChanneling;
        MaxChannelTime = channelTime;
    }
}

public class StateChanneling : AState, IMovingState
{
    private readonly ChannelingProperties _channelingProperties;
    private readonly ActorMovementHandler _actorMovementHandler;
    private readonly ActorPathfinder _pathfinder;

    private readonly string _animatorTriggerName = "Channel";
    public override ActorStates State => ActorStates.Channeling;

    private float _elapsedTime;
    private SpellCasterManager _spellCaster;
    private BaseCasteable _casteable;
    private ChampionController _championController;
    private ChannelData _channelData;

    public StateChanneling(Actor owner, ChannelingProperties channelingProperties, BaseCasteable casteableData, ChannelData channelData) : base(owner, new List<ActorStates>(){ActorStates.Dead, ActorStates.Casting})
    {

        var castingData = casteableData.CasteableData;
        // Replaces the field's default trigger with "Channel" followed by the casteable's name.
        _animatorTriggerName = "Channel" + casteableData.CasteableData.GetCasteableName();
        _channelingProperties = channelingProperties;
        _casteable = casteableData;
        _channelData = channelData;
        _spellCaster = casteableData.SpellCaster;
        _championController = _spellCaster.ChampionController;

        // The movement helpers exist only when moving is allowed. Otherwise the owner is stopped
        // as soon as the state is built, before it is entered.
        if (_channelingProperties.CanMoveWhileChanneling)
        {
            _pathfinder = _owner.Pathfinder;
            _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
        }
        else
        {
            owner.ToStopMovement(false);
        }
    }

    public override void OnEnterState()
    {
        _elapsedTime = 0;
        
        _owner.AnimatorController?.OnChannelStarted(_animatorTriggerName);
        _casteable.ChannelBeforeCast.StartChannel();
    }

    public override void UpdateState()
    {
        _elapsedTime += Time.deltaTime;
        
        _casteable.ChannelBeforeCast.UpdateChanneledTime(_elapsedTime);
        _casteable.UpdateAbilityIndicators();
        
        // The check is strictly greater, so reaching exactly the maximum does not interrupt here.
        if (_elapsedTime > _channelingProperties.MaxChannelTime)
        {
            InterruptChanneling();
        }
    }

    public override void OnExitState()
    {
        // Exiting toward Casting or None, or after the full time, skips the interrupt. Any other
        // next state before MaxChannelTime puts the casteable on cooldown and stops the channel.
        if (_championController.GetUpcomingState() != ActorStates.Casting && _championController.GetUpcomingState() != ActorStates.None
            && _elapsedTime < _channelingProperties.MaxChannelTime)
        {
            InterruptChanneling();
        }
        
        _spellCaster.ChannelingExpired();
        if (_spellCaster.InputController != null)
        {
            _spellCaster.InputController.StopIndicating();
        }
    }

    public override bool AllowsMovementStateChange()
    {
        // Movement states may change only for channels that allow moving.
        return _channelingProperties.CanMoveWhileChanneling;
    }

    private void UpdateMovement()
    {
        _actorMovementHandler.UpdateMovement();
    }

    /// <summary>
    /// Requires CanMoveWhileChanneling, since the pathfinder is assigned only in that case.
    /// </summary>
    public void UpdateDestination(Vector3 destination)
    {
        _pathfinder.GoTo(destination);
    }

    public void InterruptChanneling()
    {
        // The cooldown is set before the champion is told to stop channeling.
        _casteable.SetOnCooldown();
        StopChanneling();
    }
    
    public void StopChanneling()
    {
        _championController.ToStopChannelingAbility();
    }
}
