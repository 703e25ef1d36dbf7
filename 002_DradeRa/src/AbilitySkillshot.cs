/*
 * Spawns a pawn through an ICasteablePawnSpawner found on the same GameObject and hands it the
 * cast's positions, range and width. Awake and SetCastingData keep the pawn description, range,
 * width and spawner in step with the casting data, and Start then gives the spawner the caster. On
 * Execute, the spawned pawn is wired to this ability's hit, miss and actor-hit triggers, given its
 * data and initialized. Execution is reported finished at once, or for a Projectile when it is
 * destroyed. CancelExecution only ends a PersistentAOEPawn that still exists.
 */
using System.Linq;
using UnityEngine;

public class AbilitySkillshot : BaseAbility
{
    protected CasteablePawnSO _casteablePawn;
    CastData _castData;
    protected ICasteablePawnSpawner _casteablePawnSpawner;
    /// <summary>
    /// The last pawn spawned by Execute, kept so CancelExecution can end it.
    /// </summary>
    ICasteablePawn _spawnedPawn;

    public CasteablePawnSO CasteablePawn
    {
        get
        {
            return _casteablePawn;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _casteablePawnSpawner = GetComponent<ICasteablePawnSpawner>();
        RefreshCasteablePawnData();
        // Read back from the spawner after the refresh has pushed the casting data's pawn into it,
        // when the casting data has one.
        _casteablePawn = _casteablePawnSpawner.GetCasteablePawnSO();
    }

    protected override void Start()
    {
        // The spawner gets the caster before base.Start builds and sizes the indicators.
        _casteablePawnSpawner.Initialize(_spellCaster);
        base.Start();
    }

    public void SetCastingData(CastingDataSO castingData)
    {
        _casteableData.castingData = castingData;
        RefreshCasteablePawnData();
    }

    void RefreshCasteablePawnData()
    {
        // When the casting data names no pawn, the range, width, pawn and spawner all keep their
        // earlier values.
        if (_casteableData.castingData.casteablePawnData == null)
        {
            return;
        }

        _casteablePawn = _casteableData.castingData.casteablePawnData;
        SetAbilityRange(_casteablePawn.GetAbilityRange());
        SetAbilityWidth(_casteablePawn.GetLateralExtent());
        _casteablePawnSpawner.SetCasteablePawnSO(_casteableData.castingData.casteablePawnData);
    }

    public AOEPawnShape GetResolvedShape()
    {
        return AOEPawnShape.Resolve(_casteablePawn, _casteableRange);
    }

    public override void InitializeAbilityIndicators(float extraRange = 0f)
    {
        // Indicators are sized only when the caster has an input controller and a pawn description
        // is known.
        if (_spellCaster.InputController == null || _casteablePawn == null)
        {
            return;
        }

        IndicatorSize indicatorSize = _rangeHandler.GetPawnIndicatorSize(extraRange);

        _indicatorManager.SetStaticIndicatorsSize(indicatorSize, this);
        _indicatorManager.SetDynamicIndicatorsSize(indicatorSize, this);
    }

    public override void UpdateAbilityIndicators()
    {
        if (_spellCaster.InputController == null || _casteablePawn == null)
        {
            return;
        }

        // The dynamic indicators follow the current _casteableRange, while the static ones were
        // sized once, with extraRange, in InitializeAbilityIndicators.
        IndicatorSize indicatorSize = _rangeHandler.GetPawnIndicatorSizeAtRange(_casteableRange);

        _indicatorManager.SetDynamicIndicatorsSize(indicatorSize, this);
    }

    public override void StartCasting(CastData castData)
    {
        base.StartCasting(castData);
        _casteablePawnSpawner.SpawnIndication(castData, Owner.transform, _casteableRange);
    }

    public override void Execute(CastData castData)
    {
        ICasteablePawn pawnToInstantiate = _casteablePawnSpawner.SpawnPawn(castData);

        // A prefab without an ICasteablePawn still reports an Interrupted outcome, so whatever
        // waits on OnExecutionFinished hears an end.
        if (pawnToInstantiate == null)
        {
            Debug.LogError(">>>Spawned a skillshot without its component attached.");
            NotifyExecutionFinished(CastOutcome.Interrupted);
            return;
        }

        Vector3 initialPosition = _casteablePawnSpawner.GetPawnInitialPosition(castData);
        Vector3 validDestination = _casteablePawnSpawner.CheckDestination(castData);
        Vector3 spawnPoint = _casteablePawnSpawner.GetPawnSpawnPoint(castData);
        Vector3 pawnDirection = _casteablePawnSpawner.GetPawnDirection(castData);

        // When a pawn travels to wherever its caster aims, that spot is only known once the cast is
        // aimed, so the range is taken from it rather than from the casting data.
        float realRange = _casteablePawn.RangeAtMouse
            ? Vector3.Distance(validDestination, spawnPoint)
            : _casteableRange;

        CasteablePawnData casteablePawnData = new CasteablePawnData()
        {
            CasteablePawn = _casteablePawn,
            initialPosition = initialPosition,
            targetPosition = validDestination,
            direction = pawnDirection,
            spawnPosition = EasingUtil.NormalizeVectorHeight(spawnPoint, _spellCaster.transform),
            range = realRange,
            width = _casteableWidth,
            owner = _spellCaster.ChampionController,
            target = null,
            damageSource = this,
            ownerTeam = _spellCaster.ChampionController.Team,
            targetingData = _casteableData.targetingData
        };

        // The range worked out above is passed to the range handler inside the data, and the
        // travel range it returns replaces it before the pawn sees it.
        casteablePawnData.range = _rangeHandler.GetTravelRange(casteablePawnData);

        // Callbacks are attached before Initialize because AOEPawn raises its hit or missed event
        // inside Initialize.
        SetPawnCallbacks(pawnToInstantiate);
        pawnToInstantiate.SetPawnData(this, casteablePawnData);
        pawnToInstantiate.Initialize();

        _spawnedPawn = pawnToInstantiate;

        ReportExecutionFinished(pawnToInstantiate);
    }

    void ReportExecutionFinished(ICasteablePawn spawnedPawn)
    {
        // A pawn that is not a Projectile counts as finished as soon as it is initialized. A
        // Projectile finishes when its destroyed event fires, and the local handler unsubscribes
        // itself so it reports only once.
        Projectile projectile = spawnedPawn as Projectile;
        if (projectile is null)
        {
            NotifyExecutionFinished(CastOutcome.Completed);
            return;
        }

        void OnProjectileDestroyed()
        {
            projectile.OnProjectileDestroyedEvent -= OnProjectileDestroyed;
            NotifyExecutionFinished(CastOutcome.Completed);
        }

        projectile.OnProjectileDestroyedEvent += OnProjectileDestroyed;
    }

    public override void CancelExecution()
    {
        // Unity's bool check skips a pawn whose object is already destroyed; any other kind of
        // pawn is only forgotten.
        if (_spawnedPawn is PersistentAOEPawn field && field)
        {
            field.Expire();
        }

        _spawnedPawn = null;
    }

    /// <summary>
    /// Virtual so derived abilities can add wiring. Actor-hit events are hooked only for a
    /// Projectile.
    /// </summary>
    protected virtual void SetPawnCallbacks(ICasteablePawn instantiatedCasteablePawn)
    {
        instantiatedCasteablePawn.OnPawnHitEvent += TriggerOnHitEvent;
        instantiatedCasteablePawn.OnPawnMissedEvent += TriggerOnMissEvent;
        if (instantiatedCasteablePawn is Projectile instantiatedProjectile)
        {
            instantiatedProjectile.OnPawnHitActorEvent += TriggerOnActorHitEvent;
        }
    }
}
