/*
 * Fills one step of the free-trial timeline: title, subtitle and description, each from a
 * localization key with the offer tokens replaced. FreeTrialPopUp collects these from its children
 * and calls Localize on every text refresh.
 */
using TMPro;
using UnityEngine;

public class FreeTrialStepUI : MonoBehaviour
{
    [Header("Component References")]
    [SerializeField] private TMP_Text _title;
    [SerializeField] private TMP_Text _subtitle;
    [SerializeField] private TMP_Text _description;

    [Header("Localization keys (empty hides the text)")]
    [SerializeField] private string _titleKey = "COMMON.FREE_TRIAL.LABEL";
    [SerializeField] private string _subtitleKey = "PREMIUM.FREE_TRIAL.STEP_1_SUBTITLE";
    [SerializeField] private string _descriptionKey = "PREMIUM.FREE_TRIAL.STEP_1_DESC";

    public void Localize(int trialDays, int planMonths, int discountPercent)
    {
        SetText(_title, _titleKey, trialDays, planMonths, discountPercent);
        SetText(_subtitle, _subtitleKey, trialDays, planMonths, discountPercent);
        SetText(_description, _descriptionKey, trialDays, planMonths, discountPercent);
    }

    private static void SetText(TMP_Text target, string key, int trialDays, int planMonths, int discountPercent)
    {
        if (!target)
            return;

        // An empty key hides the text object, so a step can drop its subtitle or description.
        bool hasKey = !string.IsNullOrEmpty(key);
        target.gameObject.SetActive(hasKey);

        if (!hasKey)
            return;

        // Relies on LocalizationManager.instance being present; FreeTrialPopUp only calls this
        // after checking that localization is ready.
        target.text = FreeTrialPopUp.ReplaceOfferTokens(LocalizationManager.instance.GetLocalizedValue(key), trialDays, planMonths, discountPercent);
    }
}
