/*
 * Applies the buff named Ghost to the caster's champion when cast, and shows no ability
 * indicators.
 */
using UnityEngine;

public class SummonerSpellGhost : BaseSummonerSpell {
    BuffManager _buffManager;

    [SerializeField]
    private Material _materialTrailVFX;

    protected override void Awake() {
        base.Awake();
        // Every Awake adds another GhostTrail component to the champion and gives it the trail
        // material.
        _spellCaster.ChampionController.gameObject.AddComponent<GhostTrail>().SetMaterial(_materialTrailVFX);
    }

    public override void InitializeAbilityIndicators(float extraRange = 0) { }

    public override void UpdateAbilityIndicators() { }

    public override void Execute(CastData castData) {
        _buffManager = _spellCaster.ChampionController.BuffManager;
        _buffManager.ApplyBuff("Ghost", Owner.ActorDataSo.Keyname);
    }
}
