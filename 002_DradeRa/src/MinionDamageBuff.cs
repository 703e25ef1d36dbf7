/*
 * Scales a minion's base attack damage by what it is currently targeting, using the damage read at
 * apply time as the baseline. OnApply records that baseline and Start subscribes to the minion's
 * MinionTargetHandler. Each new target then sets base damage to 25% of the baseline for a champion
 * other than the player's, to 50% for the player's champion, and back to the full baseline for any
 * other target.
 */
using UnityEngine;

public class MinionDamageBuff : Buff
{
    private const int DAMAGE_AGAINST_CHAMPION_FALLOFF = 50;
    private int _previousBaseDamage;
    private MinionTargetHandler _targetHandler;
    private MinionController _controller;
    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        _controller = actor as MinionController;

        if (_controller == null)
        {
            Debug.LogError(">>>MinionDamageBuff: applied to a non minion controller");
            return;
        }

        // Read once, so any base damage set in between is replaced by values derived from this
        // baseline on the next target change.
        _previousBaseDamage = _controller.GetAttackDamage();
    }

    private void Start()
    {
        _targetHandler = Owner.GetComponent<MinionTargetHandler>();

        if (_targetHandler == null)
        {
            Debug.LogError(">>>MinionDamageBuff: targetHandler not found");
            return;
        }

        _targetHandler.OnSetNewTarget += (Actor target) =>
        {
            if (target is ChampionController && target != MobaTrainingParent.GetChampionPlayer())
            {
                ApplyDamageFalloff(75);
                return;
            }

            if (target is ChampionController)
            {
                ApplyDamageFalloff(DAMAGE_AGAINST_CHAMPION_FALLOFF);
                return;
            }

            RemoveDamageFalloff();
        };

    }

    private void ApplyDamageFalloff(int falloff = 50)
    {
        // Example: a baseline of 20 with falloff 50 gives 20 × 0.5 = 10, and with falloff 75 gives
        // 20 × 0.25 = 5.
        var percentage = 1f - falloff / 100f;
        var newBaseDamage = Mathf.RoundToInt(_previousBaseDamage * percentage);
        _controller.SetBaseAttackDamage(newBaseDamage);
    }

    private void RemoveDamageFalloff()
    {
        _controller.SetBaseAttackDamage(_previousBaseDamage);
    }
}
