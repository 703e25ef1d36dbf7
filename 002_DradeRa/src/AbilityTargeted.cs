/*
 * Handles an ability aimed at one Actor. When the casting data carries a pawn prefab, Execute
 * spawns it at the caster's spawn offset as a Projectile aimed at the cast's target. Otherwise the
 * damage source is applied to that target at once. The indicator shows only the cast range, and
 * nothing is updated while aiming.
 */
using UnityEngine;

public class AbilityTargeted : BaseAbility
{
    CastData _castData;

    public override void InitializeAbilityIndicators(float extraRange = 0f)
    {
        if (_spellCaster.InputController == null)
        {
            return;
        }

        _indicatorManager.SetStaticIndicatorsSize(new IndicatorSize()
        {
            range = _rangeHandler.GetCastRange()
        }, this);
    }

    public override void UpdateAbilityIndicators()
    {

    }

    public override void Execute(CastData castData)
    {
        // The projectile path needs both a pawn description and its prefab; otherwise the effects
        // land directly on the target.
        if (_casteableData.castingData.casteablePawnData != null && _casteableData.castingData.casteablePawnData.PawnPrefab != null)
        {
            GameObject instantiatedPawn = Instantiate(_casteableData.castingData.casteablePawnData.PawnPrefab);

            Projectile instantiatedProjectile = null;
            if (!instantiatedPawn.TryGetComponent<Projectile>(out instantiatedProjectile))
            {
                // Without a Projectile component the cast stops here, and no damage is applied.
                return;
            }

            instantiatedPawn.transform.position = _spellCaster.transform.TransformPoint(_casteableData.castingData.casteablePawnData.SpawnOffset);

            CasteablePawnData casteablePawnData = new CasteablePawnData()
            {
                CasteablePawn = _casteableData.castingData.casteablePawnData,
                initialPosition = transform.position,
                owner = _spellCaster.ChampionController,
                damageSource = this,
                target = castData.TargetActor,
                ownerTeam = _spellCaster.ChampionController.Team, 
                targetingData = _casteableData.targetingData
            };

            instantiatedProjectile.SetProjectileData(casteablePawnData);

            // The pawn description is cast to ProjectilePawnSO here, so this path expects that
            // type.
            instantiatedProjectile.SetProjectileSpeed((_casteableData.castingData.casteablePawnData as ProjectilePawnSO).ProjectileProperties.projectileSpeedOutgoing);
            instantiatedProjectile.Initialize();

            // A TargetedProjectileMovementController is added only when the prefab has none, and
            // only after Initialize has run.
            if (instantiatedPawn.GetComponent<TargetedProjectileMovementController>() == null)
            {
                instantiatedProjectile.gameObject.AddComponent<TargetedProjectileMovementController>();
            }
        }
        else
        {
            ApplyDamageSource(_spellCaster.ChampionController, castData.TargetActor);
        }
    }
}
