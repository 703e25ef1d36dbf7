using System.Collections.Generic;
using UnityEngine;

// Area effect: every valid actor in `Area` (a circle centered on the impact point) receives
// `_splashEffects`, as though the ability had hit each of them. The direct-hit actor is already
// handled by the ability's own root effects, so it skips itself here — otherwise its effects
// would run twice.
public class AbilitySplashEffect : AreaEffect
{
    [SerializeField]
    [Tooltip(
        "Effects every actor in the area receives. Keep them on a child object: anything on the " +
        "ability's root is picked up as an effect of the direct hit too."
    )]
    private BaseEffect[] _splashEffects = new BaseEffect[0];

    /// <summary>
    /// Effects go through ReceiveAbility as a new list, so each area target is treated as hit by
    /// the ability.
    /// </summary>
    protected override void ApplyTo(Actor owner, Actor actor)
    {
        actor.ReceiveAbility(owner, new List<IEffect>(_splashEffects));
    }
}
