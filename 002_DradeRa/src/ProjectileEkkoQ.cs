/*
 * A projectile with two phases. The first time it either reaches its destination or hits an actor,
 * it starts expanding: its range is extended, its speed is set to _expansionSpeed, the shrinked
 * visuals are swapped for the expand set and its spin slows. Reaching the destination while
 * expanding switches back to the shrinked visuals and lets the base class finish. Actor hits
 * always reach the base handling, whatever the phase.
 */
using UnityEngine;

/// <summary>
/// Extends the Projectile class with Ekko's Q-specific behaviors.
/// </summary>
public class ProjectileEkkoQ : Projectile
{
    [SerializeField]
    private float _expansionRangeIfReachedDest = 300f;

    [SerializeField]
    private float _expansionRangeIfHitChamp = 287f;

    [SerializeField]
    private float _expansionSpeed = 200f;

    [SerializeField]
    private Transform _visualToRotate;
    
    [SerializeField]
    private System.Collections.Generic.List<GameObject> _expandObjects;
    [SerializeField]
    private System.Collections.Generic.List<ParticleSystem> _expandParticles;
    [SerializeField]
    private System.Collections.Generic.List<TrailRenderer> _expandTrails;

    [SerializeField]
    private System.Collections.Generic.List<GameObject> _shrinkedObjects;
    [SerializeField]
    private System.Collections.Generic.List<ParticleSystem> _shrinkedParticles;
    [SerializeField]
    private System.Collections.Generic.List<TrailRenderer> _shrinkedTrails;

    /// <summary>
    /// Multiplies a spin of 360 degrees per second about the y axis, so the shrinked state turns
    /// about 3.33 times a second and the expanded state a quarter turn.
    /// </summary>
    float rotationSpeed = ROTATION_SPEED_SHRINKED;
    const float ROTATION_SPEED_SHRINKED = 3.33f;
    const float ROTATION_SPEED_EXPAND = 0.25f;
    
    private bool _isExpanding;
    
    private void Start()
    {
        // Shows the shrinked set before the first frame, so the expand effects are never visible
        // at launch.
        DeactivateExpandVFX();
    }

    protected override void Update()
    {
        base.Update();
        _visualToRotate.Rotate(new Vector3(0,-360f,0) * rotationSpeed * Time.deltaTime);
    }

    public override void OnSkillShotProjectileReachedDestination()
    {
        // The first arrival does not end the projectile. It lengthens the range so the flight
        // continues.
        if (!_isExpanding)
        {
            Expand(CalculateNewRange(true));
        }
        else
        {
            DeactivateExpandVFX();
            base.OnSkillShotProjectileReachedDestination();
        }
    }

    public override void OnProjectileHitActor(Actor targetHit)
    {
        if (!_isExpanding)
        {
            // The expansion is applied before the base hit handling, so that handling already sees
            // the new range and speed.
            Expand(CalculateNewRange(false));
        }

        base.OnProjectileHitActor(targetHit);
    }

    private void Expand(float newRange)
    {
        _isExpanding = true;

        // The range is edited and passed back through SetProjectileData, so the projectile uses
        // the new value.
        var newCasteableData = CasteablePawnData;
        newCasteableData.range = newRange;
        SetProjectileData(newCasteableData);
        
        SetProjectileSpeed(_expansionSpeed);
        
        ActivateExpandVFX();
    }

    private float CalculateNewRange(bool reachedDestination)
    {
        var newRange = 0f;
        if (reachedDestination)
        {
            // After reaching the destination, the new range is the old range plus the converted
            // _expansionRangeIfReachedDest.
            newRange = CasteablePawnData.range + EasingUtil.EspaceLolToUni(_expansionRangeIfReachedDest);
        }
        else
        {
            // After hitting an actor, the range is measured from the spawn position to where the
            // projectile is now, plus the converted _expansionRangeIfHitChamp. The extension
            // therefore starts from the hit point rather than the planned destination.
            newRange = (transform.position - _casteablePawnData.spawnPosition).magnitude + EasingUtil.EspaceLolToUni(_expansionRangeIfHitChamp);
        }
        
        return newRange;
    }

    /// <summary>
    /// Mirrors DeactivateExpandVFX, with each group of objects, particles and trails switched the
    /// other way.
    /// </summary>
    private void ActivateExpandVFX()
    {
        foreach (var obj in _expandObjects)
        {
            obj.SetActive(true);
        }
        foreach (var particle in _expandParticles)
        {
            particle.Play();
        }
        foreach (var trail in _expandTrails)
        {
            trail.emitting = true;
        }
        foreach (var obj in _shrinkedObjects)
        {
            obj.SetActive(false);
        }
        foreach (var particle in _shrinkedParticles)
        {
            particle.Stop();
        }
        foreach (var trail in _shrinkedTrails)
        {
            trail.emitting = false;
        }
        
        rotationSpeed = ROTATION_SPEED_EXPAND;
    }
    
    private void DeactivateExpandVFX()
    {
        foreach (var obj in _expandObjects)
        {
            obj.SetActive(false);
        }
        foreach (var particle in _expandParticles)
        {
            particle.Stop();
        }
        foreach (var trail in _expandTrails)
        {
            trail.emitting = false;
        }
        foreach (var obj in _shrinkedObjects)
        {
            obj.SetActive(true);
        }
        foreach (var particle in _shrinkedParticles)
        {
            particle.Play();
        }
        foreach (var trail in _shrinkedTrails)
        {
            trail.emitting = true;
        }
        
        rotationSpeed = ROTATION_SPEED_SHRINKED;
    }
}
