using UnityEngine;

// Basic-attack style blast: every valid actor in `Area` takes the owner's current attack as if
// it had hit each one (`owner.ApplyAttack` — crits, lifesteal and on-hit all included).
public class SplashEffect : AreaEffect
{
    /// <summary>
    /// Each area actor receives a full attack, so on-hit effects trigger once per actor hit.
    /// </summary>
    protected override void ApplyTo(Actor owner, Actor actor)
    {
        owner.ApplyAttack(actor);
    }
}
