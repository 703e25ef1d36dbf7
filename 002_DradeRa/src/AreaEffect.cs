using UnityEngine;

// Hits every valid actor inside an area centered on the impact — the base for blasts
// (damage, splash) and group effects. Shaping + validity both come from the same
// primitives every other targeted effect uses: CircleShape picks the bodies in the area,
// <see cref="TargetValidation.IsValidTarget"/> decides who counts.
//
// The direct-hit actor shows up in the overlap too, and the targeted path already applies the
// ability's root effects to it — so it's skipped here rather than hit twice.
public abstract class AreaEffect : BaseEffect
{
    /// <summary>
    /// Radius is in the same units as the tooltip below, about a typical blast.
    /// </summary>
    private const float DEFAULT_RADIUS = 250f;  // Common League blast, as good a starting size as any.

    [SerializeField]
    [Tooltip("Area around the actor the hit lands on, in League units.")]
    private CircleShape _area = new CircleShape(DEFAULT_RADIUS);
    [SerializeField] private TargetingData _targeting = new TargetingData(TargetRelativeToTeam.Enemy, ActorType.Any);

    protected abstract void ApplyTo(Actor owner, Actor actor);

    /// <summary>
    /// Reported as damage for every area effect, whatever ApplyTo does.
    /// </summary>
    public override EffectCategory Category => EffectCategory.Damage;

    public override void ApplyEffect(Actor owner, Actor target)
    {
        // Overlap is centred on the hit actor's transform, not on the owner.
        foreach (Collider collider in _area.Overlap(target.transform))
        {
            // Dead actors and the direct target are skipped; team rules come from _targeting,
            // defaulting to enemies of the owner's team.
            if (collider.TryGetComponent(out Actor actor)
                && actor != target
                && actor.GetState() != ActorStates.Dead
                && TargetValidation.IsValidTarget(owner.Team, _targeting, actor))
            {
                ApplyTo(owner, actor);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        _area?.DrawGizmo(transform);
    }
}
