/*
 * Keeps the D and F summoner spell info texts matched to their slots. Each text is written to its
 * spell's preferred slot, and the two texts trade places whenever SpellSlotsHandler raises a slot
 * swap.
 */
using TMPro;
using UnityEngine;

public class SummonerSpellsInfoText : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _spellInfoD;

    [SerializeField]
    private TMP_Text _spellInfoF;

    void Start()
    {
        // Subscribes to a static event; the handler is removed again when this panel is destroyed.
        SpellSlotsHandler.OnSpellSlotSwaped += SwapTexts;
    }

    void OnDestroy()
    {
        SpellSlotsHandler.OnSpellSlotSwaped -= SwapTexts;
    }

    /// <summary>
    /// The tuple assignment exchanges the two strings without a temporary variable.
    /// </summary>
    public void SwapTexts()
    {
        (_spellInfoD.text, _spellInfoF.text) = (_spellInfoF.text, _spellInfoD.text);
    }

    public void SetSpellInfo(SpellType spell, string info)
    {
        // If the preferred slot is neither D nor F, neither text changes.
        var preferredSpell = SpellSlotsHandler.GetPreferredSpellSlotID(spell);
        if (preferredSpell == SpellSlotID.SpellSlotD)
        {
            _spellInfoD.text = info;
        }
        if (preferredSpell == SpellSlotID.SpellSlotF)
        {
            _spellInfoF.text = info;
        }
    }
}
