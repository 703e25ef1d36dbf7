/*
 * Stacking buff, capped at two stacks. On every apply and remove it passes its current stack count
 * to the owner's Q ability.
 */
using UnityEngine;

public class GatheringStorm : Buff
{
    private BuffManager _buffManager;
    private ChampionController _controller;
    private YasuoQ _yasuoQ;
    public override int MaxStacks => 2;

    public override BuffApplicationType ApplicationType => BuffApplicationType.STACKEABLE;




    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        // Assumes the owner is a ChampionController whose Q ability is a YasuoQ. Otherwise one of
        // these casts yields null and the call below throws.
        _controller = actor as ChampionController;
        _buffManager = actor.BuffManager;
        _yasuoQ = _controller.SpellCasterManager.GetAbility(AbilityType.AbilityQ) as YasuoQ;
        _yasuoQ.SetSpellByStacks(_stacks);
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        _yasuoQ.SetSpellByStacks(_stacks);
    }
}
