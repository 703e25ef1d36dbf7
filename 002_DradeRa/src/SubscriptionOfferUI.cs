/*
 * Drives one subscription offer card. SetPrice fills the title, price, discount and best-value
 * parts from a price entry and wires the buy button. UpdateOfferTrial switches the card between
 * its normal and free-trial look based on backend eligibility, and a language change rebuilds the
 * trial texts. Clicking buy opens checkout for the stored price key, shows a loading object
 * meanwhile, and raises OnCheckoutLaunched once checkout opened without an exception. SetPrice
 * must run first, since the trial texts and checkout both read the stored price data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionOfferUI : MonoBehaviour
{
	private const string TRIAL_BADGE_KEY = "COMMON.FREE_TRIAL.BADGE";

	private const string TRIAL_CTA_KEY = "COMMON.FREE_TRIAL.CTA";

	private const string TRIAL_DISCLOSURE_KEY = "COMMON.FREE_TRIAL.DISCLOSURE";

	[SerializeField]
	private int _offerMonths = -1;

	[SerializeField]
	[Header("Component References")]
	private TMP_Text _title;

	[SerializeField]
	private TMP_Text _pricePerMonth;

	[SerializeField]
	private TMP_Text _totalPrice;

	[SerializeField]
	private GameObject _discountParent;

	[SerializeField]
	private TMP_Text _discount;

	[SerializeField]
	private Button _button;

	[SerializeField]
	private GameObject _bestValueObject;

	[SerializeField]
	private GameObject _loadingGameObject;

	[SerializeField]
	[Header("Free Trial (only shown when the backend says this user is eligible)")]
	private GameObject _trialBadgeParent;

	[SerializeField]
	private TMP_Text _trialBadgeText;

	[SerializeField]
	private TMP_Text _trialDisclosureText;

	[SerializeField]
	private TMP_Text _ctaText;

	private MonthlySubscriptionPriceData _priceData;

	/// <summary>
	/// Non-null only while the backend reports an eligible trial with a positive day count; it both
	/// shows the trial UI and tells analytics that checkout started from a trial offer.
	/// </summary>
	private SubscriptionPlanInfo _backendTrialPlanInfo;

	/// <summary>
	/// Captured the first time trial text replaces the call-to-action, so hiding the trial UI can
	/// put it back; it stays null until then.
	/// </summary>
	private string _defaultCtaText;

	/// <summary>
	/// Set before the checkout await and cleared in finally, so repeated clicks during checkout are
	/// ignored.
	/// </summary>
	private bool _isBillingBusy;

	public int OfferMonths => _offerMonths;

	public string PriceKey => _priceData?.priceKey;

	public event Action OnCheckoutLaunched;

	private void OnEnable()
	{
		if (LocalizationManager.instance != null)
		{
			LocalizationManager.instance.OnChangeLanguage += OnLanguageChanged;
		}
	}

	private void OnDisable()
	{
		if (LocalizationManager.instance != null)
		{
			LocalizationManager.instance.OnChangeLanguage -= OnLanguageChanged;
		}
	}

	public void SetPrice(MonthlySubscriptionPriceData priceData)
	{
		_priceData = priceData;
		_title.text = priceData.intervalAmount.ToString() + " " + EasingUtil.GetTimeFrameLocalizedPluralized(priceData.interval, priceData.intervalAmount);
		// The price, total and discount texts are optional and skipped when unassigned; the title,
		// discount parent, best-value object and button are used without checks.
		if ((bool)_pricePerMonth)
		{
			_pricePerMonth.text = LocalizationManager.instance.FormatPrice(priceData.pricePerMonth);
		}
		if ((bool)_totalPrice)
		{
			// The currency sign is appended as a fixed euro symbol, not localized.
			_totalPrice.text = LocalizationManager.instance.GetLocalizedValue("COMMON.TOTAL").ToUpper() + " " + LocalizationManager.instance.FormatPrice(priceData.totalPrice) + "€";
		}
		if ((bool)_discount)
		{
			_discount.text = LocalizationManager.instance.GetLocalizedValue("COMMON.SAVE_VALUE").ToUpper() + " " + priceData.discount + "%";
		}
		_discountParent.SetActive(priceData.discount != 0f);
		_bestValueObject.SetActive(priceData.bestValue);
		// Each call adds another listener; because the busy flag is set before the first await,
		// extra listeners firing on the same click return at once.
		_button.onClick.AddListener(OnClickBuy);
		// A new price resets the card to its non-trial look until UpdateOfferTrial is called.
		SetTrialUIActive(active: false);
	}

	public void UpdateOfferTrial(SubscriptionPlanInfo planInfo)
	{
		// Eligibility needs a non-null plan, the eligible flag and at least one trial day, so a
		// plan with 0 days hides the trial UI.
		bool flag = planInfo != null && planInfo.trialEligible && planInfo.trialDays > 0;
		_backendTrialPlanInfo = ((flag && planInfo != null) ? planInfo : null);
		if (_backendTrialPlanInfo != null)
		{
			RefreshTrialUI();
		}
		else
		{
			SetTrialUIActive(active: false);
		}
	}

	private void RefreshTrialUI()
	{
		string text = _backendTrialPlanInfo.trialDays.ToString();
		if ((bool)_trialBadgeText)
		{
			_trialBadgeText.text = LocalizationManager.instance.GetLocalizedValue(TRIAL_BADGE_KEY).Replace("%DAYS%", text);
		}
		if ((bool)_ctaText)
		{
			if (_defaultCtaText == null)
			{
				_defaultCtaText = _ctaText.text;
			}
			_ctaText.text = LocalizationManager.instance.GetLocalizedValue(TRIAL_CTA_KEY);
		}
		if ((bool)_trialDisclosureText)
		{
			// The disclosure substitutes %DAYS%, %PRICE% and %INTERVAL%; the price is the full
			// total rather than the monthly price, followed by a euro sign.
			_trialDisclosureText.text = LocalizationManager.instance.GetLocalizedValue(TRIAL_DISCLOSURE_KEY).Replace("%DAYS%", text).Replace("%PRICE%", LocalizationManager.instance.FormatPrice(_priceData.totalPrice) + "€")
				.Replace("%INTERVAL%", GetIntervalWordLocalized());
		}
		SetTrialUIActive(active: true);
	}

	private void SetTrialUIActive(bool active)
	{
		if ((bool)_trialBadgeParent)
		{
			_trialBadgeParent.SetActive(active);
		}
		if ((bool)_trialDisclosureText)
		{
			_trialDisclosureText.gameObject.SetActive(active);
		}
		// The default call-to-action is restored only when hiding, and only after a trial text has
		// replaced it once.
		if (!active && (bool)_ctaText && _defaultCtaText != null)
		{
			_ctaText.text = _defaultCtaText;
		}
	}

	private string GetIntervalWordLocalized()
	{
		// Twelve months and one year both read as the year word; a single interval uses the
		// singular word alone, and other amounts are prefixed with the number, so 6 months gives
		// "6" plus the plural month word.
		if ((_priceData.interval == "months" && _priceData.intervalAmount == 12) || (_priceData.interval == "years" && _priceData.intervalAmount == 1))
		{
			return EasingUtil.GetTimeFrameLocalized("year");
		}
		if (_priceData.intervalAmount == 1)
		{
			return EasingUtil.GetTimeFrameLocalizedPluralized(_priceData.interval, 1);
		}
		return _priceData.intervalAmount + " " + EasingUtil.GetTimeFrameLocalizedPluralized(_priceData.interval, _priceData.intervalAmount);
	}

	private void OnLanguageChanged()
	{
		// Only the trial texts are rebuilt, and only while a trial plan is stored.
		if (_backendTrialPlanInfo != null)
		{
			RefreshTrialUI();
		}
	}

	private async void OnClickBuy()
	{
		if (!_isBillingBusy)
		{
			_isBillingBusy = true;
			_loadingGameObject.SetActive(value: true);
			try
			{
				await BillingService.OpenCheckoutAsync(_priceData.priceKey, null);
				// Analytics and OnCheckoutLaunched run only after OpenCheckoutAsync finishes
				// without throwing.
				AnalyticsUg.CheckoutStarted(_priceData, _backendTrialPlanInfo != null);
				this.OnCheckoutLaunched?.Invoke();
			}
			finally
			{
				// The finally block hides the loading object and clears the busy flag even if
				// checkout throws, so the button works again.
				_loadingGameObject.SetActive(value: false);
				_isBillingBusy = false;
			}
		}
	}
}
