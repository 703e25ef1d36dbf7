/*
 * Blinks the caster toward the target point, capped at BlinkDistance and snapped to the NavMesh,
 * and fires a homing projectile from the landing point at the nearest valid target. Targets
 * carrying the "EssenceFlux" buff are preferred, and any valid target is used when none carries
 * it. Execute runs BlinkCoroutine, which plays particles, computes the landing point, fires the
 * projectile, waits 0.05 s and then moves the champion. The range shown for the ability comes from
 * EzrealEAbilityRangeHandler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Color = UnityEngine.Color;

public class EzrealE : BaseAbility
{
   [SerializeField] private GameObject particlesDisappearingVFX;
   [SerializeField] private GameObject particlesAppearingVFX;
   /// <summary>
   /// Null when the assigned data is not an EzrealEDataSO; indicator setup then returns early.
   /// </summary>
   private EzrealEDataSO _dataSO => _casteableData as EzrealEDataSO;

   public override void InitializeAbilityIndicators(float extraRange = 0)
   {
      if (_spellCaster.InputController == null || _dataSO == null)
      {
         return;
      }
      // The static indicator is sized with BlinkDistance on both axes.
      IndicatorSize size = new IndicatorSize(_dataSO.BlinkDistance, _dataSO.BlinkDistance);
      _indicatorManager.SetStaticIndicatorsSize(size, this);
   }

   public override void UpdateAbilityIndicators()
   {
      
   }


   public override void Execute(CastData castData)
   {
      StartCoroutine(BlinkCoroutine(castData));
   }

   private IEnumerator BlinkCoroutine(CastData castData)
   {
      // These particles appear where the caster stands before the move; the second PlayParticles
      // call, after RePosition, uses the new position.
      PlayParticles(particlesDisappearingVFX);
      Vector3 blinkPosition = GetBlinkPosition(castData.TargetPosition);

      // The projectile leaves from the landing point 0.05 s before the champion is moved there.
      FireHomingProjectile(blinkPosition);
      yield return new WaitForSeconds(0.05f);
      BlinkChampion(blinkPosition);
      PlayParticles(particlesAppearingVFX);
   }

   private Vector3 GetBlinkPosition(Vector3 targetPosition)
   {
      Vector3 blinkPosition = GetClampedPosition(targetPosition);
      blinkPosition = CheckCollision(blinkPosition);
      return blinkPosition;
   }

   private Vector3 GetClampedPosition(Vector3 targetPosition)
   {
      // The offset from the caster is capped at BlinkDistance; for example, with the caster at the
      // origin, a target at (10,0,0) and a BlinkDistance of 4, the result is (4,0,0), while
      // targets inside the range come back unchanged.
      Vector3 blinkPosition =
         Vector3.ClampMagnitude(targetPosition - _spellCaster.transform.position, _dataSO.BlinkDistance) +
         _spellCaster.transform.position;
      
      return blinkPosition;
   }
   private void BlinkChampion(Vector3 destination)
   {
      _spellCaster.ChampionController.LookAtInstantly(destination);
      _spellCaster.ChampionController.RePosition(destination);
      _spellCaster.ChampionController.ToStopMovement(false);
   }
  
   private Vector3 CheckCollision(Vector3 targetPosition)
   {
      Vector3 blinkPosition = targetPosition;

      // Looks for a NavMesh point within 5 units; if none is found, the blink lands on the
      // caster's current position and so does not move them.
      if (NavMesh.SamplePosition(targetPosition, out NavMeshHit navMeshHit, 5, NavMesh.AllAreas))
      {
         blinkPosition = navMeshHit.position;
      }
      else
      {
         blinkPosition = _spellCaster.transform.position;
      }

      return blinkPosition;
   }

   private void PlayParticles(GameObject particlesVFX)
   {
      // Each particle instance is destroyed one second after it spawns.
      Object.Destroy(Instantiate(particlesVFX, _spellCaster.transform.position, Quaternion.identity), 1f);
   }

   private void FireHomingProjectile(Vector3 spawnPosition)
   {
      // First pass: only targets carrying the flux buff; second pass: any valid target; if both
      // are empty, no projectile is fired.
      List<Actor> actorsInRange = GetActorsInRange(spawnPosition, true);
      Actor targetActor = GetClosestActor(spawnPosition, actorsInRange);

      // CHECK if we have target with essence flux stack to focus on. Else check anyone
      if (targetActor == null)
      {
         actorsInRange = GetActorsInRange(spawnPosition, false);
         targetActor = GetClosestActor(spawnPosition, actorsInRange);
         if (targetActor == null) return;
      }

      GameObject pawnInstanceObject = Instantiate(_casteableData.castingData.casteablePawnData.PawnPrefab);
      Projectile projectile = null;
      
      if (!pawnInstanceObject.TryGetComponent(out projectile)) return;
      
      // The projectile spawns at the landing point plus the pawn data's SpawnOffset.
      pawnInstanceObject.transform.position =
         spawnPosition + _casteableData.castingData.casteablePawnData.SpawnOffset;
      // The chosen actor is the homing target, and this ability is the damage source.
      CasteablePawnData casteablePawnData = new CasteablePawnData()
      {
         CasteablePawn = _casteableData.castingData.casteablePawnData,
         initialPosition = spawnPosition,
         spawnPosition = spawnPosition,
         owner = _spellCaster.ChampionController,
         damageSource = this,
         target = targetActor,
         ownerTeam = _spellCaster.ChampionController.Team,
         targetingData = _casteableData.targetingData
      };

      projectile.SetProjectileData(casteablePawnData);
      // The speed is read through a cast to ProjectilePawnSO, so the pawn data must be of that
      // type.
      projectile.SetProjectileSpeed((_casteableData.castingData.casteablePawnData as ProjectilePawnSO).ProjectileProperties.projectileSpeedOutgoing);

      projectile.Initialize();

      // A TargetedProjectileMovementController is added only when the prefab lacks one, and this
      // happens after Initialize.
      if (pawnInstanceObject.GetComponent<TargetedProjectileMovementController>() == null)
      {
         projectile.gameObject.AddComponent<TargetedProjectileMovementController>();
      }
   }

   private List<Actor> GetActorsInRange(Vector3 spawnPosition, bool checkForEssenceFlux)
   {
      // The extra distance check uses each collider's transform position, so a collider that
      // touches the sphere while its centre lies outside the range is dropped.
      Collider[] actorsInRange = Physics.OverlapSphere(spawnPosition, _dataSO.HomingMissileRange).Where(x =>
         (Vector3.Distance(x.transform.position, spawnPosition) <= _dataSO.HomingMissileRange)).ToArray();
      List<Actor> actorTargets = new List<Actor>();

      foreach (Collider potentialActorTarget in actorsInRange)
      {
         Actor actor =
            potentialActorTarget.TryGetComponent(out Actor targetActor) ? targetActor : null;
         
         // Colliders without an Actor are skipped, and the rest must pass team and targeting
         // validation.
         if (actor && TargetValidation.IsValidTarget(Owner.Team, CasteableData.targetingData, actor))
         {
            if (checkForEssenceFlux)
            {
               if (ActorHasEssenceFlux(actor))
               {
                  actorTargets.Add(actor);
               }
            }
            else
            {
               actorTargets.Add(actor);
            }
         }
      }

      return actorTargets;
   }

   private bool ActorHasEssenceFlux(Actor actor)
   {
      return actor.BuffManager.HasBuff("EssenceFlux");
   }
   private Actor GetClosestActor(Vector3 spawnPosition, List<Actor> actors)
   {
      Vector3 currentPosition = spawnPosition;
      Actor closestTarget = null;
      float distanceToCompare = float.MaxValue;

      foreach (Actor potentialTarget in actors)
      {
         float distanceFromTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);

         // Ties keep the earlier actor, and an empty list returns null.
         if (closestTarget == null || distanceFromTarget < distanceToCompare)
         {
            closestTarget = potentialTarget;
            distanceToCompare = distanceFromTarget;
         }
      }

      return closestTarget;
   }

   protected override AbilityRangeHandler CreateRangeHandler()
   {
      return new EzrealEAbilityRangeHandler();
   }
}
