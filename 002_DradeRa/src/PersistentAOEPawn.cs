/*
 * A lingering zone spell. SetPawnData must run before Initialize. Initialize then sizes the
 * collision, can attach it to the owner, plays spawn effects, resets its tracking and checks the
 * area at once. Update counts time, calls CheckArea each time the interval passes and calls Expire
 * when the duration is reached. CheckArea compares the valid actors found now with those found in
 * the previous check, and only newcomers take damage and hit effects. Expire stops the checks,
 * reports a miss if nothing was ever hit, hides the listed objects and destroys the pawn after a
 * delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A zone spell that stays where it was cast. Instead of touching a target once it checks which
/// valid targets are inside a few times a second and hits whatever enters. How often it checks is
/// set with Check Interval: 0 checks every frame, and a larger value can let a fast target cross a
/// thin area between two checks without ever being seen.
/// </summary>
public class PersistentAOEPawn : MonoBehaviour, ICasteablePawn
{
    private const float DEFAULT_CHECK_INTERVAL = 0;

    [SerializeField]
    [Tooltip("How long the area keeps catching targets, in seconds.")]
    private float _duration = 5f;

    [SerializeField]
    [Tooltip("Seconds between area checks. 0 checks every frame; raising it can let a fast enemy cross a thin area between two checks unregistered.")]
    private float _checkInterval = DEFAULT_CHECK_INTERVAL;

    [SerializeField]
    private Vector3 _visualOffset = Vector3.zero;

    [SerializeField]
    [Tooltip("Keeps the area centred on whoever cast it, so it sweeps every bit of ground the caster covers instead of sitting where it landed.")]
    private bool _followOwner;

    [Tooltip("Hidden as soon as the duration ends, ahead of the pawn itself, so particles already in the air can finish.")]
    [SerializeField]
    private List<GameObject> _objectsToHideOnExpire = new List<GameObject>();

    [SerializeField]
    private float _timeToDisappear = 0.5f;

    [Tooltip("When on, each target is only affected the first time it enters the area: leaving and coming back does nothing for the rest of the pawn's life.")]
    [SerializeField]
    private bool _affectEachTargetOnce = true;

    [SerializeField]
    private UnityEvent<CasteablePawnData> OnResize;

    private BaseCasteable _baseCasteable;
    private SpellCasterManager _spellCaster;
    private CasteablePawnData _casteablePawnData;
    private ICollisionDetection _collisionDetection;
    private ShapeVisualFitter _visualFitter;

    private float _elapsedTime;
    private float _timeSinceLastCheck;
    private bool _hasHitAnyone;
    private bool _hasExpired;

    /// <summary>
    /// Actors seen in the previous check. An actor counts as entering only when it is missing from
    /// this list.
    /// </summary>
    private readonly List<Actor> _actorsInside = new List<Actor>();
    /// <summary>
    /// Scratch list that CheckArea refills on every check before copying it into _actorsInside.
    /// </summary>
    private readonly List<Actor> _actorsFoundThisCheck = new List<Actor>();
    /// <summary>
    /// Every actor hit so far. It only grows, and it is read only when _affectEachTargetOnce is on.
    /// </summary>
    private readonly List<Actor> _affectedActors = new List<Actor>();

    public event Delegates.VoidVoidDelegate OnPawnHitEvent;
    public event Delegates.VoidVoidDelegate OnPawnMissedEvent;

    /// <summary>
    /// Fetched here rather than in Initialize. Initialize destroys the pawn when no
    /// ICollisionDetection is found.
    /// </summary>
    private void Awake()
    {
        _collisionDetection = GetComponent<ICollisionDetection>();
        _visualFitter = GetComponent<ShapeVisualFitter>();
    }

    /// <summary>
    /// Must be called before Initialize, because Initialize, FollowOwner and every hit read these
    /// fields.
    /// </summary>
    public void SetPawnData(BaseCasteable baseCasteable, CasteablePawnData casteablePawnData)
    {
        _baseCasteable = baseCasteable;
        _spellCaster = baseCasteable.SpellCaster;
        _casteablePawnData = casteablePawnData;
    }

    public void Initialize()
    {
        if (_collisionDetection == null)
        {
            Debug.LogError(">>>PersistentAOEPawn: Collider was null!");
            Destroy(gameObject);
            return;
        }

        // Scaling happens before the first CheckArea, so even the spawn check queries the
        // collision at the cast size.
        _collisionDetection.AdjustScale(_casteablePawnData, _visualOffset);
        OnResize?.Invoke(_casteablePawnData);

        if (_followOwner)
        {
            FollowOwner();
        }

        _casteablePawnData.CasteablePawn.SpawnEffects.PlayEffect(_casteablePawnData.owner);

        // Tracking resets before the first check, so no actors or timers carry over into it.
        _actorsInside.Clear();
        _affectedActors.Clear();
        _elapsedTime = 0;
        _timeSinceLastCheck = 0;
        _hasHitAnyone = false;
        _hasExpired = false;

        // Checks immediately, so actors already standing in the area at spawn are hit now instead
        // of one interval later.
        CheckArea();
    }

    private void Update()
    {
        if (_hasExpired)
        {
            return;
        }

        _elapsedTime += Time.deltaTime;
        _timeSinceLastCheck += Time.deltaTime;

        // With an interval of 0 this test passes every frame. With 0.2 at 60 frames per second
        // (about 0.0167 s each), it passes roughly every 12th frame.
        if (_timeSinceLastCheck >= _checkInterval)
        {
            // The timer is zeroed rather than reduced by the interval, so leftover time is dropped
            // and checks run slightly later than the interval.
            _timeSinceLastCheck = 0;
            CheckArea();
        }

        // The check above runs first, so an actor entering on the final frame is still caught
        // before expiry.
        if (_elapsedTime >= _duration)
        {
            Expire();
        }
    }

    private void FollowOwner()
    {
        if (_casteablePawnData.owner == null)
        {
            Debug.LogError(">>>PersistentAOEPawn: " + this.name + " is set to follow its owner but the cast carried none.");
            return;
        }

        // Reuses an existing FollowTarget so a second component is never added to the pawn.
        var followTarget = TryGetComponent<FollowTarget>(out var existing)
            ? existing
            : gameObject.AddComponent<FollowTarget>();

        followTarget.SetTarget(_casteablePawnData.owner.transform);
    }

    private void CheckArea()
    {
        _actorsFoundThisCheck.Clear();

        foreach (var collider in _collisionDetection.CalculateCollisions())
        {
            if (!collider.TryGetComponent<Actor>(out var actor))
            {
                continue;
            }

            if (!TargetValidation.IsValidTarget(_casteablePawnData.ownerTeam, _casteablePawnData.targetingData, actor))
            {
                continue;
            }

            // One actor can own several colliders. Skipping repeats means a single check hits it
            // at most once.
            if (_actorsFoundThisCheck.Contains(actor))
            {
                continue;
            }

            _actorsFoundThisCheck.Add(actor);

            // Example: an actor found in checks 1 and 2 is hit only at check 1. If it is gone at
            // check 3 and back at check 4, it is hit again only when _affectEachTargetOnce is off.
            if (!_actorsInside.Contains(actor) && CanAffect(actor))
            {
                ApplyEffectsOnEnteringTarget(actor);
            }
        }

        // Replacing the list drops actors that have left, so they count as entering again next
        // time they are found.
        _actorsInside.Clear();
        _actorsInside.AddRange(_actorsFoundThisCheck);
    }

    private bool CanAffect(Actor actor)
    {
        return !_affectEachTargetOnce || !_affectedActors.Contains(actor);
    }

    private void ApplyEffectsOnEnteringTarget(Actor actorEntering)
    {
        // Actors are recorded even when _affectEachTargetOnce is off. The list just goes unread
        // then.
        _hasHitAnyone = true;
        _affectedActors.Add(actorEntering);

        // Damage is attributed to the spell caster's ChampionController, not to the pawn data's
        // owner.
        _baseCasteable.ApplyDamageSource(_spellCaster.ChampionController, actorEntering);
        _casteablePawnData.CasteablePawn.HitEffects.PlayEffects(actorEntering.GetBodyTransform(), _spellCaster.ChampionController);

        OnPawnHitEvent?.Invoke();
    }

    /// <summary>
    /// Ends the area's life: nothing more is caught, the hide objects go, and the pawn is destroyed
    /// once the fade time has passed. Reaching the duration calls it; calling it earlier cuts it short.
    /// </summary>
    public void Expire()
    {
        // The guard stops a second call, such as an early external call followed by another, from
        // repeating the miss event and destroy.
        if (_hasExpired)
        {
            return;
        }

        _hasExpired = true;

        // The miss is reported only once, at the end, and only if no actor was hit during the
        // whole life.
        if (!_hasHitAnyone)
        {
            OnPawnMissedEvent?.Invoke();
        }

        foreach (var objectToHide in _objectsToHideOnExpire)
        {
            objectToHide.SetActive(false);
        }

        // Until this delayed destroy runs, _hasExpired keeps Update from checking or counting
        // time.
        Destroy(gameObject, _timeToDisappear);
    }
}
