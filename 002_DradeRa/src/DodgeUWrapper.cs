/*
 * Scores how urgently the bot should dodge after the enemy champion starts a cast. A handler on
 * the enemy's SpellCasterManager stamps the cast time and draws a random reaction delay.
 * GetUtility then returns zero until that delay passes, a health-scaled score during the
 * AlarmedDuration window that follows, and zero again afterwards. Subscription is tried both at
 * start and on each utility query, so an enemy controller assigned later is still picked up.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class DodgeUWrapper : Composite
{
    [Header("Biases that affect the decision")]
    public SharedFloat ConservationBias;
    public SharedFloat AlarmedDuration;
    public SharedFloat BaseUtilityOnCast;

    [Space(10f)]
    [Header("Other Related Input")]
    public SharedChampionController ThisChampionController;
    public SharedChampionController EnemyChampionController;
    public SharedFloat DodgeAttemptChance;

    public float util;

    [Space(10f)]
    [Header("Reaction Time Settings")]
    public SharedFloat MinReactionTime = 0.15f;
    public SharedFloat MaxReactionTime = 0.35f;

    private SpellCasterManager _spellCaster;
    private float _reactionDelay;
    private bool _isAlarmed;
    /// <summary>
    /// Negative infinity makes the elapsed time infinite, so no dodge window is open before the
    /// first recorded cast.
    /// </summary>
    private float _enemyCastTime = float.NegativeInfinity;

    public override void OnStart()
    {
        base.OnStart();
        TrySubscribe();
    }

    private void TrySubscribe()
    {
        if (_spellCaster != null)
            return;

        if (EnemyChampionController == null || EnemyChampionController.Value == null)
            return;

        _spellCaster = EnemyChampionController.Value.SpellCasterManager;
        _spellCaster.OnStartingToCastEvent += HasCasted;
    }

    private void HasCasted(CastingArgs args)
    {
        if (args.BaseCasteable == null || Equals(args.CastData, default(CastData)))
            return;

        float chance = Mathf.Clamp01(DodgeAttemptChance.Value);
        // Only a DodgeAttemptChance fraction of casts gets a reaction: with 0 none do, with 1 all
        // do.
        if (Random.value > chance)
            return;

        _enemyCastTime = Time.time;
        _reactionDelay = Random.Range(MinReactionTime.Value, MaxReactionTime.Value);
        _isAlarmed = false;
    }

    public override float GetUtility()
    {
        TrySubscribe();

        float sinceCast = Time.time - _enemyCastTime;
        // Example: a delay of 0.2 and an AlarmedDuration of 1 give a score only from 0.2 s to 1.2
        // s after the cast.
        if (sinceCast > _reactionDelay + AlarmedDuration.Value)
        {
            _isAlarmed = false;
            return 0f;
        }

        if (!_isAlarmed && sinceCast >= _reactionDelay)
            _isAlarmed = true;

        if (!_isAlarmed)
            return 0f;

        float healthPercent = GetThisPercentageHealth();
        // Lower health pushes the score toward 1: base 0.4, bias 1 and half health give
        // conservation 0.5 and a result of 0.7.
        float conservation = Mathf.Clamp01(ConservationBias.Value * (1f - healthPercent));
        util = Mathf.Lerp(BaseUtilityOnCast.Value, 1f, conservation);
        return util;
    }

    private float GetThisPercentageHealth()
    {
        ChampionController controller = ThisChampionController.Value;
        return controller.GetHealth() / controller.GetMaxHealth();
    }
}
