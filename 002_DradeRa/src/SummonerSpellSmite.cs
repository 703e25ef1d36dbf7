/*
 * Smite summoner spell: it ignores targets already at zero health, damages the target, reports the
 * damage through OnSmiteCast, and spawns a short-lived particle effect at the target position. The
 * effect is enlarged when the target is an epic minion.
 */
using UnityEngine;

public class SummonerSpellSmite : BaseSummonerSpell
{
    [SerializeField]
    private GameObject particlesVFX;
    private Vector3 targetPos;
    private bool isEpic = false;
    [SerializeField]
    private float particlesEpicMonsterScale = 5f;

    public event Delegates.VoidIntDelegate OnSmiteCast;

    public override void InitializeAbilityIndicators(float extraRange = 0)
    {
        // Casters without an input controller get no indicator sizing at all.
        if (_spellCaster.InputController == null) return;

        _indicatorManager.SetStaticIndicatorsSize(new IndicatorSize
        {
            range = _rangeHandler.GetCastRange()
        }, this);
    }

    public override void UpdateAbilityIndicators()
    {
    }

    public override void Execute(CastData castData)
    {
        // A target at or below 0% health exits before any damage, event, smite use or effect
        // happens.
        if (castData.TargetActor.GetCurrentHealthPercentage() <= 0)
        {
            return;
        }

        ApplyDamageSource(_spellCaster.ChampionController, castData.TargetActor);

        targetPos = castData.TargetPosition;

        // The field persists between casts, so it is reset each time. Otherwise a previous epic
        // target would enlarge the effect for a normal one.
        isEpic = false;
        if (castData.TargetActor is MinionController minionTarget && minionTarget.epic)
        {
            isEpic = true;
        }

        // The damage comes from a DamageEffect on this same GameObject, and the cast to int
        // truncates it, so 12.9 is reported as 12.
        OnSmiteCast?.Invoke((int)GetComponent<DamageEffect>().GetDamage());
        _spellCaster.ChampionController.ActorSmiteUse();

        PlayParticles();
    }

    private void PlayParticles()
    {
        GameObject smiteVfx = Instantiate(particlesVFX, targetPos, Quaternion.identity);
        if (isEpic)
        {
            smiteVfx.transform.localScale = new Vector3(particlesEpicMonsterScale, particlesEpicMonsterScale, particlesEpicMonsterScale);
        }

        // The effect instance is destroyed after 1 second.
        Destroy(smiteVfx, 1f);
    }
}
