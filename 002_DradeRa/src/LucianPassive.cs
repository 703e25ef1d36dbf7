/*
 * Makes an ability cast arm the owner's next basic attack for a few seconds and fires a delayed
 * second shot at that attack's target. Subscribe hooks three owner events: a cast start arms the
 * timer that Update counts down, an attack spawned while armed is watched for hits, and an
 * executed attack on a living target disarms and starts the second-shot coroutine. Watched shots,
 * including the second one, raise OnLightslingerShotHit with the target they hit.
 */
using System.Collections;
using UnityEngine;

public class LucianPassive : BasePassive
{
    private const float DEFAULT_ARMED_DURATION = 3.5f;
    private const float DEFAULT_SECOND_SHOT_DELAY = 0.25f;

    [SerializeField, Tooltip("Seconds an ability cast keeps the next basic attack armed.")]
    private float _armedDuration = DEFAULT_ARMED_DURATION;
    [Tooltip("Seconds between the basic attack leaving the first gun and the second shot.")]
    [SerializeField]
    private float _secondShotDelay = DEFAULT_SECOND_SHOT_DELAY;
    [Tooltip("Attack spawned as the second shot. Leave it empty to reuse the actor's configured basic attack.")]
    [SerializeField]
    private GameObject _secondShotPrefab;

    private SpellCasterManager _spellCaster;
    private float _armedTimeLeft;
    private Coroutine _secondShotRoutine;

    public event Delegates.VoidTDelegate<Actor> OnLightslingerShotHit;

    /// <summary>
    /// The countdown can go below 0; any value at or below 0 means not armed.
    /// </summary>
    public bool IsArmed => _armedTimeLeft > 0;

    // The same gun that fires the first shot unless the passive carries its own prefab.
    private GameObject SecondShotPrefab => _secondShotPrefab
        ? _secondShotPrefab
        : _owner.ActorDataSo.AttackData.AttackPrefab;

    protected override void Subscribe()
    {
        // Only a ChampionController owner has a spell caster; with any other owner the passive
        // never arms.
        _spellCaster = (_owner as ChampionController)?.SpellCasterManager;
        if (_spellCaster)
            _spellCaster.OnStartingToCastEvent += ArmNextAttack;
        else
            Debug.LogError(">>>LucianPassive: the owner has no SpellCasterManager, the passive will never arm.");

        _owner.AttackHandler.OnExecutedAttackTarget += OnAttackExecuted;
        // The first shot is watched only if the passive is still armed when OnAttackSpawned fires.
        _owner.OnAttackSpawned += WatchFirstShot;
    }

    protected override void Unsubscribe()
    {
        if (_spellCaster)
            _spellCaster.OnStartingToCastEvent -= ArmNextAttack;
        if (_owner.AttackHandler)
            _owner.AttackHandler.OnExecutedAttackTarget -= OnAttackExecuted;
        _owner.OnAttackSpawned -= WatchFirstShot;
    }

    protected override void OnOwnerRevive()
    {
        // Reviving clears arming and cancels a pending second shot, so nothing fires from before
        // death.
        _armedTimeLeft = 0f;
        if (_secondShotRoutine != null)
            StopCoroutine(_secondShotRoutine);
        _secondShotRoutine = null;
    }

    private void Update()
    {
        if (IsArmed)
            _armedTimeLeft -= Time.deltaTime;
    }

    private void ArmNextAttack(CastingArgs args)
    {
        BaseCasteable ability = args?.BaseCasteable;
        // Only BaseAbility casts arm; a null args or other casteables leave the timer as it is,
        // and a new cast restarts the full duration.
        if (ability is BaseAbility)
            _armedTimeLeft = _armedDuration;
    }

    private void WatchFirstShot(BaseAttack shot)
    {
        if (IsArmed)
            WatchShot(shot);
    }

    // Reports the target of every watched shot that hits.
    private void WatchShot(BaseAttack shot)
    {
        // Shots without a Projectile component are never reported; the target is read from the
        // projectile when the hit happens.
        if (shot.TryGetComponent(out Projectile projectile))
            projectile.OnPawnHitEvent += () => OnLightslingerShotHit?.Invoke(projectile.CasteablePawnData.target);
    }

    private void OnAttackExecuted(Actor target)
    {
        if (!IsArmed || !CanShoot(target))
            return;

        // Disarming first means one cast gives one second shot; a new cast during the delay can
        // arm the next attack again.
        _armedTimeLeft = 0f;
        _secondShotRoutine = StartCoroutine(FireSecondShot(target));
    }

    private IEnumerator FireSecondShot(Actor target)
    {
        yield return new WaitForSeconds(_secondShotDelay);
        // Cleared once the delay ends so OnOwnerRevive does not stop a routine that is already
        // past waiting.
        _secondShotRoutine = null;

        // Checked again after the delay because the target may have been destroyed or the owner
        // killed meanwhile.
        if (!SecondShotPrefab || !target || _owner.GetState() == ActorStates.Dead)
            yield break;

        BaseAttack shot = _owner.SpawnAttackFromPrefab(SecondShotPrefab, target);
        if (!shot)
        {
            Debug.LogError(">>>LucianPassive: the second shot prefab has no BaseAttack, it would deal no damage.");
            yield break;
        }
        // The second shot is watched like the first, so its hit also raises the event.
        WatchShot(shot);
    }

    private bool CanShoot(Actor target)
    {
        // Unity's object-to-bool check is false for destroyed objects as well as null ones.
        return SecondShotPrefab && target && target.GetState() != ActorStates.Dead && _owner.GetState() != ActorStates.Dead;
    }
}
