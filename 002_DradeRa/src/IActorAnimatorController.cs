/*
 * Contract for a controller that drives an Animator. Initialize receives the Animator and the
 * owning actor, and Tick and Dispose cover the controller's lifetime. The event methods receive
 * movement, state, attack, cast, channel and death changes, while the setters write named Animator
 * parameters and the playback speed.
 */
using UnityEngine;

public interface IActorAnimatorController
{
    Animator Animator { get; }
    void Initialize(Animator animator, Actor owner);
    void Tick();
    void Dispose();
    void OnMovementStateChanged(ActorMovementStates state);
    void OnActorStateChanged(ActorStates state);
    void OnAttackStarted(in AttackAnimationContext context);
    void OnAttackCancelled();
    void OnCastStarted(string animationKey);
    void OnAbilityStageStarted(string animationKey);
    void OnChannelStarted(string animationKey);
    void OnDeath();
    void SetFloatParameter(string id, float value);
    void SetBoolParameter(string id, bool value);
    void TriggerParameter(string id);
    void ChangeSpeed(float speed);
}
