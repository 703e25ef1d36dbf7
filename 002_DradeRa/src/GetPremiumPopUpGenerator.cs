/*
 * Scene-wide singleton that opens paywall popups. Each opening goes through OpenPaywall, which
 * logs the analytics event, sets the paywall context on PaywallPopup and opens the prefab through
 * PopupsManager. It keeps the returned popup so that ClosePopUp can close it later.
 * OpenGetPremiumPopUp picks the free-trial prefab when the cached trial eligibility is true, and
 * the get-premium prefab otherwise.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GetPremiumPopUpGenerator : MonoBehaviour
{
    [SerializeField]
    private GameObject _getPremiumPopUpPrefab;

    [SerializeField]
    private GameObject _freeTrialPopUpPrefab;

    private PopupParent _currentPremiumPopUp;

    public static GetPremiumPopUpGenerator instance { get; private set; }

    private void Awake()
    {
        // A second instance destroys its own GameObject, so the first instance stays in instance.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void OpenGetPremiumPopUp(PaywallSource source, TrainingConfigData trainingContext = null, PopUpPriority popUpPriority = null)
    {
        if (BillingService.IsTrialEligibleCached)
        {
            OpenPaywall(_freeTrialPopUpPrefab, source, PaywallType.freeTrial, trainingContext, popUpPriority);
            return;
        }

        OpenPaywall(_getPremiumPopUpPrefab, source, PaywallType.getPremium, trainingContext, popUpPriority);
    }

    public void OpenAllPlansPopUp(TrainingConfigData trainingContext = null)
    {
        OpenPaywall(_getPremiumPopUpPrefab, PaywallSource.freeTrialSeeAllPlans, PaywallType.getPremium, trainingContext);
    }

    public void SwapToGetPremium(PaywallSource source, TrainingConfigData trainingContext)
    {
        // Asks PopupsManager to close first, then opens the get-premium popup in its place.
        PopupsManager.instance.Close();
        OpenPaywall(_getPremiumPopUpPrefab, source, PaywallType.getPremium, trainingContext);
    }

    private void OpenPaywall(GameObject prefab, PaywallSource source,  PaywallType type, TrainingConfigData trainingContext, PopUpPriority popUpPriority = null)
    {
        AnalyticsUg.PaywallShown(source, type, trainingContext);
        // The context is set before the popup is opened.
        PaywallPopup.SetNextPopupContext(source, trainingContext);
        _currentPremiumPopUp = PopupsManager.instance.OpenPopUp(prefab, popUpPriority);
    }

    /// <summary>
    /// Reaches only the popup last opened through OpenPaywall, and does nothing if none was opened.
    /// </summary>
    public void ClosePopUp()
    {
        if (_currentPremiumPopUp != null)
        {
            _currentPremiumPopUp.OnClosePopUp();
        }
    }

    public void OpenBrowserLink(string link)
    {
        Application.OpenURL(link);
    }
}
