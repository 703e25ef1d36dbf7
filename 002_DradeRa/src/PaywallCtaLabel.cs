/*
 * Switches a paywall button's label between the trial wording and its default key. It uses the
 * cached eligibility when enabled and every eligibility change event while enabled. Each switch to
 * the trial wording also sends an analytics event for the configured surface.
 */
using UnityEngine;

// Free-trial CTA wording on the paywall buttons: shows the trial copy when the user is
// trial-eligible, and restores the button's own wording when eligibility drops.
public class PaywallCtaLabel : MonoBehaviour
{
    private const string TRIAL_CTA_KEY = "COMMON.FREE_TRIAL.CTA";

    [Tooltip("Left empty, the LocalizedTMP found under this button is used.")]
    [SerializeField] private LocalizedTMP _label;

    [Tooltip("Wording for users who can't start a trial. Left empty, the label's own prefab key is used.")]
    [SerializeField] private string _defaultKey = "";

    [Tooltip("Recorded as the trial_cta_shown 'offerSurface' value when this CTA swaps to the trial wording.")]
    [SerializeField] private PaywallSource _offerSurface = PaywallSource.hudFooter;

    private void Awake()
    {
        if (!_label)
            _label = GetComponentInChildren<LocalizedTMP>(true);

        // Captured in Awake before any key swap, so it holds the label's prefab key.
        if (string.IsNullOrEmpty(_defaultKey) && _label)
            _defaultKey = _label.key;
    }

    private void OnEnable()
    {
        BillingService.OnTrialEligibilityChanged += ApplyLabel;
        // Applied straight away, since no change event may fire while the button is shown.
        ApplyLabel(BillingService.IsTrialEligibleCached);
    }

    private void OnDisable()
    {
        BillingService.OnTrialEligibilityChanged -= ApplyLabel;
    }

    private void ApplyLabel(bool trialEligible)
    {
        if (_label == null)
            return;

        _label.SetKey(trialEligible ? TRIAL_CTA_KEY : _defaultKey);

        // Fires on each enable while eligible and on each change to eligible, not just once.
        if (trialEligible)
            AnalyticsUg.TrialCtaShown(_offerSurface);
    }
}
