/*
 * Shows the subscribed or unsubscribed panel on each enable from SubscriptionHandler, and opens
 * either the premium paywall or the billing management portal. While the portal call is pending, a
 * flag ignores repeat taps and a loading icon replaces the button text.
 */
using UnityEngine;

public class ProfileSubscriptionUI : MonoBehaviour
{
    [SerializeField] private GameObject _subscribedPanel;
    [SerializeField] private GameObject _unsubscribedPanel;
    [SerializeField] private GameObject _loadingCustomerPortalIcon;
    [SerializeField] private GameObject _handleButtonText;

    private bool _isLoadingCustomerPortal;

    private void OnEnable()
    {
        UpdateSubscriptionUI();
    }

    private void UpdateSubscriptionUI()
    {
        bool hasSub = SubscriptionHandler.HasValidSubscription();

        _subscribedPanel.SetActive(hasSub);
        _unsubscribedPanel.SetActive(!hasSub);
    }

    public void OnOpenGetPremium()
    {
        GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp(PaywallSource.profile);
    }
    public async void OnHandleSubsButton()
    {
        if (_isLoadingCustomerPortal) return;

        _isLoadingCustomerPortal = true;
        _handleButtonText.SetActive(false);
        _loadingCustomerPortalIcon.SetActive(true);

        try
        {
            // The finally block restores the button and clears the flag even if the portal call
            // throws, so later taps are not ignored.
            await BillingService.OpenManagementPortalAsync();
        }
        finally
        {
            _isLoadingCustomerPortal = false;
            _handleButtonText.SetActive(true);
            _loadingCustomerPortalIcon.SetActive(false);
        }
    }
}
