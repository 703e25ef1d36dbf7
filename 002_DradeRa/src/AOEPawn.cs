/*
 * Resolves an instant area hit in a single pass. Once SetPawnData has supplied the casteable and
 * pawn data, Initialize sizes the collision shape and plays the spawn effects. It also moves the
 * particles by the configured offset. It then gathers each colliding Actor that passes the team
 * and targeting checks, applies the owning casteable's damage source and hit effects to each one,
 * raises either the hit or the missed event, and schedules its own destruction after
 * timeToDisappear seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class AOEPawn : MonoBehaviour, ICasteablePawn
{
    [SerializeField] float timeToDisappear = 0.5f;
    BaseCasteable _baseCasteable;
    AbilityDataSO _abilityData;
    /// <summary>
    /// Actors chosen in the current pass. Initialize clears it first, and the Contains check means
    /// an Actor with several colliders is still counted once.
    /// </summary>
    List<Actor> _actorsHit = new List<Actor>();
    SpellCasterManager _spellCaster;
    CasteablePawnData _casteablePawnData;
    [SerializeField] List<GameObject> _particles;
    [SerializeField] Vector3 _particlesOffset;
    ICollisionDetection _collisionDetection;
    public event Delegates.VoidVoidDelegate OnPawnHitEvent;
    public event Delegates.VoidVoidDelegate OnPawnMissedEvent;

    void Awake()
    {
        // Looked up once on this GameObject; the scaling, collision and hit steps all go through
        // it.
        _collisionDetection = GetComponent<ICollisionDetection>();
    }

    /// <summary>
    /// The order matters. Scaling runs before the collision query so the query uses the sized
    /// shape, and hits are gathered before the effect and callback steps, which both read
    /// _actorsHit.
    /// </summary>
    public void Initialize()
    {
        AdjustScale();
        PlayEffects();
        ClearActorsHit();
        CheckValidCollisions();
        ApplyEffectsOnHitTargets();
        CheckHitCallbacks();
        Invoke(nameof(DestroySkillshot), timeToDisappear);
    }

    void AdjustScale()
    {
        _collisionDetection.AdjustScale(_casteablePawnData, _particlesOffset);
    }

    void PlayEffects()
    {
        _casteablePawnData.CasteablePawn.SpawnEffects.PlayEffect(_casteablePawnData.owner);
        if (_particles == null)
        {
            return;
        }

        foreach (var particle in _particles)
        {
            // The offset runs along each particle's own axes, so (1, 0, 2) moves a particle one
            // unit to its right and two units forward of where it currently stands.
            particle.transform.position += particle.transform.right * _particlesOffset.x;
            particle.transform.position += particle.transform.up * _particlesOffset.y;
            particle.transform.position += particle.transform.forward * _particlesOffset.z;
        }
    }

    void DestroySkillshot()
    {
        Destroy(gameObject);
    }

    public void SetPawnData(BaseCasteable baseCasteable, CasteablePawnData casteablePawnData)
    {
        _baseCasteable = baseCasteable;
        _abilityData = baseCasteable.CasteableData as AbilityDataSO;
        _spellCaster = baseCasteable.SpellCaster;
        _casteablePawnData = casteablePawnData;
    }

    void CheckValidCollisions()
    {
        if (_collisionDetection == null)
        {
            Debug.LogError(">>>AOEAbility: Collider was null!");
            return;
        }

        foreach (var collider in _collisionDetection.CalculateCollisions())
        {
            Actor actor;
            // An Actor is kept only if it is new to this pass and TargetValidation accepts it for
            // the owner's team and targeting data.
            if (collider.TryGetComponent<Actor>(out actor) == true
                && _actorsHit.Contains(actor) == false
                && TargetValidation.IsValidTarget(_casteablePawnData.ownerTeam, _casteablePawnData.targetingData, actor))
            {
                _actorsHit.Add(actor);
            }
        }
    }

    void ApplyEffectsOnHitTargets()
    {
        foreach (Actor actor in _actorsHit)
        {
            _baseCasteable.ApplyDamageSource(_spellCaster.ChampionController, actor);
            _casteablePawnData.CasteablePawn.HitEffects.PlayEffects(actor.GetBodyTransform(), _spellCaster.ChampionController, false);
        }
    }

    void CheckHitCallbacks()
    {
        // Exactly one of the two events fires per Initialize: hit when at least one Actor was
        // gathered, missed otherwise.
        if (_actorsHit.Count > 0)
        {
            OnPawnHitEvent?.Invoke();
            return;
        }

        OnPawnMissedEvent?.Invoke();
    }

    void ClearActorsHit()
    {
        _actorsHit.Clear();
    }
}
