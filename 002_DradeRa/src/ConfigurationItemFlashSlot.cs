/*
 * Toggle group that chooses which spell slot holds Flash, with labels showing the keys bound to
 * slots D and F. Toggle index i maps to (SpellSlotID)i, so the toggle array order must match the
 * enum order. Enabling the tile syncs the labels and toggles and subscribes to key-map reloads;
 * disabling it unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfigurationItemFlashSlot : BaseConfigurationItem
{
    [SerializeField] private Toggle[] flashSlotToggles;
    [SerializeField] private TMP_Text _flashSlotTextD;
    [SerializeField] private TMP_Text _flashSlotTextF;

    public void OnEnable()
    {
        UpdateSlotsKeyBinds();
        UpdateSpellSlots();
        // Labels are refreshed whenever key maps reload while the tile is enabled, keeping the D
        // and F texts current.
        MainManager.instance.OnSettingsReloadedKeyMaps += UpdateSlotsKeyBinds;
    }

    public void OnDisable()
    {
        MainManager.instance.OnSettingsReloadedKeyMaps -= UpdateSlotsKeyBinds;
    }

    private void UpdateSpellSlots()
    {
        SpellSlotID preferredSlotID = SpellSlotsHandler.GetPreferredSpellSlotID(SpellType.Flash);

        for(int i = 0; i < flashSlotToggles.Length; i++)
        {
            // Setting the toggles without notification keeps this sync from raising their
            // value-changed events.
            flashSlotToggles[i].SetIsOnWithoutNotify(i == (int)preferredSlotID);
        }
    }

    private void UpdateSlotsKeyBinds()
    {
        _flashSlotTextD.text = InputManager.GetKeyCodeStringByAction(InputManager.GetSpellSlotKeyAction(SpellSlotID.SpellSlotD));
        _flashSlotTextF.text = InputManager.GetKeyCodeStringByAction(InputManager.GetSpellSlotKeyAction(SpellSlotID.SpellSlotF));
    }

    public void OnFlashSlotToggle(Toggle flashSlotToggle)
    {
        // Only a toggle being turned on records a choice; a call for a toggle turning off returns
        // without saving.
        if (!flashSlotToggle.isOn)
            return;

        for (int i = 0; i < flashSlotToggles.Length; i++)
        {
            if (flashSlotToggles[i] == flashSlotToggle)
            {
                SpellSlotsHandler.SetPreferredSpellSlotID(SpellType.Flash, (SpellSlotID)i);
            }
        }

        // The preference is persisted right away, on every selection.
        PlayerDB.SaveUserSettings();
    }
	
}
