/*
 * Shows the two summoner spell icons and their key binds for a training configuration. Initialize
 * fills SpellSlotsHandler's shared slot list from the training title's spell flags. SetSpellIcons
 * then copies each slot's icon into the D or F image and refreshes the key labels. The swap button
 * only asks the handler to swap. The icons change through the OnSpellSlotSwaped event, which this
 * item hears only while enabled.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemSpells : BaseConfigurationItem {
    [SerializeField]
    private Image _iconD;

    [SerializeField]
    private Image _iconF;

    [SerializeField]
    private TMP_Text _textSlotD;

    [SerializeField]
    private TMP_Text _textSlotF;

    private List<SpellSlotInfo> _spells;

    public void SetSpellIcons() {
        _spells = SpellSlotsHandler.GetSpellSlotInfoList();

        for (int x = 0; x < _spells.Count; x++) {
            if (_spells[x].spellSlotID == SpellSlotID.SpellSlotD) {
                _iconD.sprite = _spells[x].spellIcon;
            }
            else {
                _iconF.sprite = _spells[x].spellIcon;
            }
        }

        UpdateSlotsKeyBinds();
    }

    public override void Initialize(TrainingConfigData trainingConfigData) {
        base.Initialize(trainingConfigData);
        SpellSlotsHandler.ConfigureSpellSlots(_trainingConfigData.trainingTitle.summonerSpellsFlags);
        SetSpellIcons();
    }

    private void OnEnable() {
        SpellSlotsHandler.OnSpellSlotSwaped += SwapSprites;
    }

    private void OnDisable() {
        SpellSlotsHandler.OnSpellSlotSwaped -= SwapSprites;
    }

    //Linked to the Swap Button with onClick
    public void OnSwapSpellsButton() {
        _spells = SpellSlotsHandler.SwapSpellSlotID();
    }

    /// <summary>
    /// Exchanges the images without rereading slot data, so the icons stay right only if they
    /// matched the slots before the swap.
    /// </summary>
    public void SwapSprites() {
        (_iconF.sprite, _iconD.sprite) = (_iconD.sprite, _iconF.sprite);
    }

    private void UpdateSlotsKeyBinds() {
        _textSlotD.text = InputManager.GetKeyCodeStringByAction(InputManager.GetSpellSlotKeyAction(SpellSlotID.SpellSlotD));
        _textSlotF.text = InputManager.GetKeyCodeStringByAction(InputManager.GetSpellSlotKeyAction(SpellSlotID.SpellSlotF));
    }
}
