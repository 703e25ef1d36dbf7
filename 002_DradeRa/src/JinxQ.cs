using UnityEngine;

// Jinx Q "Switcheroo!": toggles between the minigun and the rocket launcher.
// The mode is only a prefab switch: while the rocket launcher is out, the owner's
// attack prefab is replaced, and the HUD is told to show the rocket icon.
public class JinxQ : BaseAbility
{
    [Tooltip("Attack prefab that replaces the regular one while the rocket launcher is out.")]
    [SerializeField] private GameObject _rocketAttackPrefab;
    [Tooltip("Data announced to the HUD while the rocket launcher is out. Only its icon is read: SetCasteableData notifies, it does not swap the data the ability runs on.")]
    [SerializeField] private AbilityDataSO _rocketAbilityData;

    public override void InitializeAbilityIndicators(float extraRange = 0f) {}
    public override void UpdateAbilityIndicators() {}

    public bool RocketMode { get; private set; }

    protected override void Start()
    {
        base.Start();
        // A revive always brings the minigun back.
        Owner.OnChampionRevive += TakeOutMinigun;
    }

    /// <summary>
    /// Each cast flips the weapon, so two casts in a row end back on the minigun.
    /// </summary>
    public override void Execute(CastData castData)
    {
        SetRocketMode(!RocketMode);
    }

    // Back to the minigun whatever is out.
    private void TakeOutMinigun()
    {
        SetRocketMode(false);
    }

    private void SetRocketMode(bool rocketMode)
    {
        // Before the ability is wired to a caster and owner there is nothing to swap, so the call
        // is dropped.
        if (_spellCaster == null || Owner == null) return;
        if (rocketMode && _rocketAttackPrefab == null)
        {
            Debug.LogError(">>>JinxQ: no rocket attack prefab assigned, the rocket launcher would fire minigun bullets.");
            return;
        }

        // Set only after the prefab check, so a failed switch leaves RocketMode matching the
        // weapon actually out.
        RocketMode = rocketMode;

        if (rocketMode) Owner.SetAttackPrefab(_rocketAttackPrefab);
        else Owner.ResetAttackPrefab();

        ShowWeaponIcon(rocketMode);
    }

    // Visual only: SetCasteableData notifies the HUD of the new data.
    // Passing AbilityDataSo again restores the minigun icon.
    private void ShowWeaponIcon(bool rocketMode)
    {
        if (rocketMode && _rocketAbilityData == null)
        {
            Debug.LogError(">>>JinxQ: no rocket ability data assigned, the HUD keeps the minigun icon.");
            return;
        }

        SetCasteableData(rocketMode ? _rocketAbilityData : AbilityDataSo);
    }

    private void OnDestroy()
    {
        // Unsubscribe and restore the minigun so the owner does not keep the rocket prefab after
        // this ability is gone.
        if (_spellCaster == null || Owner == null) return;

        Owner.OnChampionRevive -= TakeOutMinigun;
        SetRocketMode(false);
    }
}
