/*
 * Shows a paywall popup that offers a free trial on one subscription plan. Awake picks that plan
 * and a reference plan from the enabled prices in PricesTable. RefreshTexts writes the trial days,
 * plan months and discount into the tokenized texts and into every FreeTrialStepUI child. It runs
 * on enable, on start, on each language change and each time plan data arrives. The first fresh
 * backend answer settles eligibility, and an ineligible user gets the Get Premium popup on the
 * next frame. The try-for-free button starts checkout through the base class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FreeTrialPopUp : PaywallPopup
{
    /// <summary>
    /// Placeholders in localized strings, replaced by ReplaceOfferTokens here and in
    /// FreeTrialStepUI.
    /// </summary>
    public const string DAYS_TOKEN = "%DAYS%";
    public const string MONTHS_TOKEN = "%MONTHS%";
    public const string DISCOUNT_TOKEN = "%DISCOUNT%";
    public const string BILLING_DAY_TOKEN = "%BILLING_DAY%";

    [Header("Free Trial PopUp")]
    [Header("Offer")]
    [SerializeField] private int _offerMonths = 12;
    [Tooltip("Trial length shown until the backend answers (or if the request fails).")]
    [SerializeField] private int _fallbackTrialDays = 7;

    [Header("Prices (filled from PricesTable)")]
    [SerializeField] private TMP_Text _previousPriceText;
    [SerializeField] private TMP_Text _currentPriceText;
    [SerializeField] private TMP_Text _savePercentText;

    [Header("Checkout")]
    [SerializeField] private Button _tryForFreeButton;

    [Tooltip("Secondary link under the CTA: opens the plan comparison on top of this popup.")]
    [SerializeField] private Button _seeAllPlansButton;

    [SerializeField] private RectTransform _layoutToRebuild;
    [SerializeField] private LocalizedTMP[] _tokenizedTexts;

    /// <summary>
    /// Starts empty rather than null, so the loop in RefreshTexts never meets a null array.
    /// </summary>
    private FreeTrialStepUI[] _steps = System.Array.Empty<FreeTrialStepUI>();
    private MonthlySubscriptionPriceData _priceData;
    private MonthlySubscriptionPriceData _referencePriceData;
    /// <summary>
    /// Holds _fallbackTrialDays until a trial-eligible plan answer overwrites it.
    /// </summary>
    private int _trialDays;
    /// <summary>
    /// Only a fresh answer sets this, so cached plan data can never trigger the swap.
    /// </summary>
    private bool _eligibilityConfirmed;

    /// <summary>
    /// Falls back to the configured offer length when no enabled price exists.
    /// </summary>
    private int PlanMonths => _priceData != null ? _priceData.intervalAmount : _offerMonths;
    /// <summary>
    /// Rounded to the nearest whole number, so 33.4 gives 33; a result of 0 hides the save badge.
    /// </summary>
    private int DiscountPercent => _priceData != null ? Mathf.RoundToInt(_priceData.discount) : 0;

    /// <summary>
    /// With trialDays 7, "%DAYS% days free, billed on day %BILLING_DAY%" becomes "7 days free,
    /// billed on day 8". The billing day is always trialDays + 1.
    /// </summary>
    public static string ReplaceOfferTokens(string text, int trialDays, int planMonths, int discountPercent)
    {
        return text
            .Replace(DAYS_TOKEN, trialDays.ToString())
            .Replace(MONTHS_TOKEN, planMonths.ToString())
            .Replace(DISCOUNT_TOKEN, discountPercent.ToString())
            .Replace(BILLING_DAY_TOKEN, (trialDays + 1).ToString());
    }

    protected override void Awake()
    {
        base.Awake();

        // Set before any backend answer so the texts have a trial length to show right away.
        _trialDays = _fallbackTrialDays;
        _steps = GetComponentsInChildren<FreeTrialStepUI>(true);

        // Disabled prices are dropped, and the rest are ordered from shortest to longest duration.
        var sortedPrices = PricesTable.GetMonthlySubscriptionPrices()
            .Where(x => x.enabled)
            .OrderBy(x => x.GetDurationDays())
            .ToList();

        // With enabled 1, 6 and 12 month plans and _offerMonths 12, the 12-month plan is chosen.
        // With _offerMonths 24 there is no match, so the longest plan is used. The result is null
        // when no price is enabled.
        _priceData = sortedPrices.FirstOrDefault(x => x.interval == "months" && x.intervalAmount == _offerMonths)
            ?? sortedPrices.LastOrDefault();
        // The shortest enabled plan supplies the previous price shown next to the chosen plan's
        // price.
        _referencePriceData = sortedPrices.FirstOrDefault();

        if (_tryForFreeButton)
            _tryForFreeButton.onClick.AddListener(OnClickTryForFree);

        if (_seeAllPlansButton)
            _seeAllPlansButton.onClick.AddListener(OnClickSeeAllPlans);
    }

    private void Start()
    {
        RefreshTexts();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed here and removed in OnDisable, so a hidden popup is never relocalized.
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnChangeLanguage += RefreshTexts;

        // Runs after base.OnEnable, which may already have applied cached plans.
        RefreshTexts();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnChangeLanguage -= RefreshTexts;
    }

    protected override void OnPlansReceived(SubscriptionPlansResponse response, bool isFresh)
    {
        // The plan answer is matched to the chosen price by its priceKey.
        var plan = response.GetPlan(_priceData?.priceKey);
        // A plan counts as eligible only when it exists, carries the flag and offers at least one
        // trial day.
        bool trialEligible = plan != null && plan.trialEligible && plan.trialDays > 0;

        // Eligibility is confirmed by the first fresh backend answer: when the user is not
        // eligible, the popup is swapped for the Get Premium one on the next frame.
        if (isFresh && !_eligibilityConfirmed)
        {
            _eligibilityConfirmed = true;

            if (!trialEligible)
            {
                StartCoroutine(SwapToGetPremiumNextFrame());
                return;
            }
        }

        // A cached or later ineligible answer leaves the current trial days shown unchanged.
        if (!trialEligible)
            return;

        // A backend trial length replaces the fallback, so 14 from the backend turns "%DAYS%" into
        // 14.
        _trialDays = plan.trialDays;
        RefreshTexts();
    }

    private IEnumerator SwapToGetPremiumNextFrame()
    {
        // Waits one frame, so the swap happens outside the OnPlansReceived call that started it.
        yield return null;

        // !this catches a popup that was destroyed during the one-frame wait.
        if (!this || GetPremiumPopUpGenerator.instance == null)
            yield break;

        // Only if this trial popup is still the visible one (not closed or replaced meanwhile).
        if (PopupsManager.instance == null || PopupsManager.instance.currentPopup != this)
            yield break;

        // Source and TrainingContext are passed on so the replacement popup keeps the same
        // context.
        GetPremiumPopUpGenerator.instance.SwapToGetPremium(Source, TrainingContext);
    }

    private void RefreshTexts()
    {
        // When localization isn't ready nothing is written; a later language change or plan answer
        // retries.
        if (LocalizationManager.instance == null || !LocalizationManager.instance.GetIsReady())
            return;

        if (_tokenizedTexts != null)
        {
            foreach (var localizedText in _tokenizedTexts)
            {
                if (localizedText)
                    localizedText.GetComponent<TMP_Text>().text = ReplaceOfferTokens(localizedText.GetText(), _trialDays, PlanMonths, DiscountPercent);
            }
        }

        if (_savePercentText && _savePercentText.transform.parent)
            _savePercentText.transform.parent.gameObject.SetActive(DiscountPercent > 0);

        if (_previousPriceText && _referencePriceData != null)
            _previousPriceText.text = LocalizationManager.instance.FormatPrice(_referencePriceData.pricePerMonth) + "€";

        if (_currentPriceText && _priceData != null)
            _currentPriceText.text = LocalizationManager.instance.FormatPrice(_priceData.pricePerMonth) + "€";

        foreach (var step in _steps)
            step.Localize(_trialDays, PlanMonths, DiscountPercent);

        // Forces the layout to follow the new text lengths within the same frame.
        if (_layoutToRebuild)
            LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutToRebuild);
    }

    public void OnClickSeeAllPlans()
    {
        // Without the generator this returns before closing, so the popup stays open.
        if (GetPremiumPopUpGenerator.instance == null)
            return;

        // The current popup is closed before the plan comparison opens.
        PopupsManager.instance.Close();
        GetPremiumPopUpGenerator.instance.OpenAllPlansPopUp(TrainingContext);
    }

    private async void OnClickTryForFree()
    {
        if (_priceData == null)
            return;

        // The button stays disabled for the whole checkout call to block repeated taps. The
        // finally re-enables it even when the checkout throws.
        if (_tryForFreeButton)
            _tryForFreeButton.interactable = false;

        try
        {
            await LaunchCheckoutAsync(_priceData, viaTrialOffer: true);
        }
        finally
        {
            if (_tryForFreeButton)
                _tryForFreeButton.interactable = true;
        }
    }
}
