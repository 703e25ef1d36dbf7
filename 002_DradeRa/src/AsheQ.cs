/*
 * Counts stacks of a focus buff on each attack the owner deals, and once enough are held, lets the
 * ability be cast to empower attacks for as long as a timed active buff lasts. Start subscribes
 * StackFocus to the owner's attack event. The buffs that ApplyBuff returns are kept in _focus and
 * _activeBuff, and their expiry and stack events feed back into this class. SetAttacksEmpowered
 * swaps the owner's attack prefab, animation override and animator bool on or off.
 * RefreshReadyIcon runs after every state change and tells the HUD only when the ready state
 * flips.
 */
using UnityEngine;

public class AsheQ : BaseAbility
{
   private const int DEFAULT_REQUIRED_STACKS = 4;
   private const string DEFAULT_ATTACK_ANIMATION_STATE = "ActiveQ Auto-Attack";
   private const string DEFAULT_ANIMATOR_FLAG = "ActiveQ";

   [Header("Ranger's Focus")]
   [SerializeField] private Buff _focusBuffPrefab;
   [SerializeField] private Buff _activeBuffPrefab;
   [SerializeField] private int _requiredStacks = DEFAULT_REQUIRED_STACKS;

   [Tooltip("Animator state that replaces the regular attack animation while the ability is active.")]
   [SerializeField] private string _attackAnimationState = DEFAULT_ATTACK_ANIMATION_STATE;

   [Tooltip("Animator bool raised while the ability is active, so the attack state machine routes to the empowered " +
      "animation on its own when it is entered rather than replayed.")]
   [SerializeField] private string _animatorFlag = DEFAULT_ANIMATOR_FLAG;

   [Tooltip("Attack prefab that replaces the regular one while the ability is active.")]
   [Header("Empowered attack")]
   [SerializeField] private GameObject _empoweredAttackPrefab;

   [Header("HUD")]
   [Tooltip("Data announced to the HUD once the required stacks are reached and while the ability is active. Only " +
      "its icon is read: SetCasteableData notifies, it does not swap the data the ability runs on.")]
   [SerializeField] private AbilityDataSO _readyAbilityData;

   private Buff _focus;
   private Buff _activeBuff;
   /// <summary>
   /// Last ready state sent to the HUD, so SetCasteableData is called only when the state changes.
   /// </summary>
   private bool _showingReadyIcon;

   public bool IsActive => _activeBuff != null;
   public int FocusStacks => _focus ? _focus.Stacks : 0;

   /// <summary>
   /// With the default of 4, three focus stacks give false and four give true; without a focus buff
   /// the count is 0.
   /// </summary>
   public override bool CanBeCast => FocusStacks >= _requiredStacks;
   public override float ActiveEffectRemainingTime => _activeBuff ? _activeBuff.RemainingTime : 0f;
   public override float ActiveEffectDuration => _activeBuff ? _activeBuff.TimerDuration : 0f;

   public override void InitializeAbilityIndicators(float extraRange = 0)
   {
   }

   public override void UpdateAbilityIndicators()
   {
   }

   protected override void Start()
   {
      base.Start();
      // Every attack the owner deals from now on reaches StackFocus until OnDestroy unsubscribes
      // it.
      Owner.OnActorDealtAttack += StackFocus;
   }

   public override void Execute(CastData castData)
   {
      // The tracked focus buff is removed by its key before activation, so its stacks are spent by
      // the cast.
      if (_focus)
      {
         Owner.BuffManager.RemoveBuff(_focus.BuffKey);
      }

      _activeBuff = Owner.BuffManager.ApplyBuff(_activeBuffPrefab, Owner.ActorDataSo.Keyname);
      // When the active buff expires, HandleActiveBuffExpired drops it and turns the empowered
      // attack back off.
      _activeBuff.OnBuffExpired += HandleActiveBuffExpired;

      SetAttacksEmpowered(true);
      // IsActive is now true, so the ready icon stays up for as long as the ability is active.
      RefreshReadyIcon();
   }

   private void StackFocus(Actor target)
   {
      // Attacks made while empowered add no stacks, and nothing stacks if no focus prefab is
      // assigned.
      if (IsActive || !_focusBuffPrefab)
      {
         return;
      }

      Buff current = Owner.BuffManager.ApplyBuff(_focusBuffPrefab, Owner.ActorDataSo.Keyname);

      // Handlers are attached only when ApplyBuff returns an instance other than the tracked one,
      // so stacking onto the same buff does not subscribe twice.
      if (current != _focus)
      {
         _focus = current;
         _focus.OnBuffExpired += ClearFocus;
         _focus.OnStacksChanged += HandleFocusStacksChanged;
      }

      RefreshReadyIcon();
   }

   private void HandleFocusStacksChanged(int stacks)
   {
      RefreshReadyIcon();
   }

   private void HandleActiveBuffExpired()
   {
      // The active buff is cleared first so that IsActive is false when the icon state is worked
      // out.
      ClearActiveBuff();
      RefreshReadyIcon();
   }

   private void ClearFocus()
   {
      // Handlers are detached before the reference is dropped, so a buff that is no longer tracked
      // cannot call back into this class.
      if (_focus)
      {
         _focus.OnBuffExpired -= ClearFocus;
         _focus.OnStacksChanged -= HandleFocusStacksChanged;
      }

      _focus = null;
   }

   private void ClearActiveBuff()
   {
      if (_activeBuff)
      {
         _activeBuff.OnBuffExpired -= HandleActiveBuffExpired;
      }

      _activeBuff = null;
      SetAttacksEmpowered(false);
   }

   private void RefreshReadyIcon()
   {
      // Example: not active, with 3 of 4 stacks, gives false; reaching the 4th stack flips it to
      // true and sends the ready data once.
      bool showingReady = IsActive || CanBeCast;

      // Without ready data nothing is ever sent, and _showingReadyIcon stays false.
      if (showingReady == _showingReadyIcon || !_readyAbilityData)
      {
         return;
      }

      _showingReadyIcon = showingReady;
      // When no longer ready, the HUD is pointed back at the ability's regular data.
      SetCasteableData(showingReady ? _readyAbilityData : AbilityDataSo);
   }

   private void SetAttacksEmpowered(bool empowered)
   {
      // Skipped when the caster or owner is missing, as can happen during teardown from OnDestroy.
      if (!_spellCaster || !Owner)
      {
         return;
      }

      if (empowered)
      {
         Owner.SetAttackPrefab(_empoweredAttackPrefab);
         Owner.SetAttackAnimationOverride(_attackAnimationState);
      }
      else
      {
         Owner.ResetAttackPrefab();
         Owner.ClearAttackAnimationOverride();
      }

      // An empty flag name skips the animator bool, and the ?. skips it when the owner has no
      // animator controller.
      if (!string.IsNullOrEmpty(_animatorFlag))
      {
         Owner.AnimatorController?.SetBoolParameter(_animatorFlag, empowered);
      }
   }

   private void OnDestroy()
   {
      // Both buffs are released and the attack event is unsubscribed, so no callbacks reach a
      // destroyed component.
      ClearFocus();
      ClearActiveBuff();

      if (_spellCaster && Owner)
      {
         Owner.OnActorDealtAttack -= StackFocus;
      }
   }
}
