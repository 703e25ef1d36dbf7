/*
 * Drives a purchase popup. Initialize either resumes a purchase that PurchaseManager reports as
 * pending, or shows the price and, when given a positive time span, a localized countdown. The
 * purchase button starts a Checkout built on StripeCheckout. Its CheckoutEvent callback updates
 * _purchaseData and switches the view between retry, done and error states. Once checkout reports
 * Completed, the next press runs ExecutePurchase, which invokes the product, records any error,
 * saves the data and closes. Every Display method also sets MainManager's in-task flag, which is
 * true only while the in-progress message is shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NetCheckout;

public class PurchaseUGPopUp : PopupParent
{
    //title
    [SerializeField] private ProductBaseSO _productSO;
    //body
    [SerializeField, Space] private Image _frameImage;
    [SerializeField] private GameObject _mainBody;
    [SerializeField] private GameObject _errorBody;
    [SerializeField] private TextMeshProUGUI _messageTMP;
    //button
    private TextMeshProUGUI _buttonLabel;
    private Checkout _checkout;
    private PurchaseData _purchaseData;
    // Distinguish countdown and end message (first, it display initialize message)
    private bool _inSubscription;
    private bool _displayInitializeMessage;

// METHODS _______________________________________________________________________________________
// ----------------------------------------------------------------------------------------
    void Awake()
    {
        // Caches the label of the first entry in the inherited _buttons list; the Display methods
        // that set button text depend on it being set first.
        _buttonLabel = _buttons[0].GetComponentInChildren<TextMeshProUGUI>();
    }
// ----------------------------------------------------------------------------------------
    public void Initialize(TimeSpan timeSpan)
    {
        // The callback receives each checkout state change; see CheckoutEvent.
        _checkout = new Checkout(new NetCheckout.StripeCheckout(), CheckoutEvent);

        // A null result is replaced by a fresh PurchaseData, whose state OnPurchaseButton checks
        // later.
        _purchaseData = PurchaseManager.instance.GetPendingDonePurchaseData();
        if (_purchaseData == null)
            _purchaseData = new PurchaseData();

        // Payment already went through or the product step was reached, so the price view is
        // skipped and the product step runs again at once.
        if (_purchaseData.state == PurchaseState.Completed || _purchaseData.state == PurchaseState.Done)
        {
            DisplayInProcess();
            ExecutePurchase();
            return;
        }

        DisplayToBuy();

        // A positive span is counted down on screen and makes closing only dismiss the popup; zero
        // or negative makes closing quit the application (see OnCloseWithoutBuy).
        _inSubscription = timeSpan.TotalSeconds > 0;
        _displayInitializeMessage = _inSubscription;
        if (_inSubscription)
        {
            StartCoroutine(InitializeCoroutine(timeSpan));
        }
    }
// ----------------------------------------------------------------------------------------
    private IEnumerator InitializeCoroutine(TimeSpan timeSpan)
    {
        // White, because DisplayRetryBuy and the error body leave the text red.
        _messageTMP.color = new Color(1.0f, 1.0f, 1.0f);
        string localizedTxt = LocalizationManager.instance.GetLocalizedValue("PURCHASE.TIME_LEFT");
        // Counts down with unscaled time, so changing Time.timeScale does not slow it. The label
        // is refreshed only while _displayInitializeMessage holds; starting a checkout clears that
        // flag while the countdown keeps running.
        while (timeSpan.TotalSeconds > 0)
        {
            if(_displayInitializeMessage)
            {
                string currentTimeValue;
                string currentUnit;
                // Only the largest unit is shown: 1.6 days gives "2" days (rounded total), 2 h 30
                // min gives "2" hours, 45 s gives "45" seconds.
                if (timeSpan.TotalDays >= 1)
                {
                    currentTimeValue = localizedTxt.Replace("%TIME%", timeSpan.TotalDays.ToString("0"));
                    currentUnit = LocalizationManager.instance.GetLocalizedValue("COMMON.DAYS");
                }
                else if(timeSpan.Hours > 0)
                {
                    currentTimeValue = localizedTxt.Replace("%TIME%", timeSpan.Hours.ToString());
                    currentUnit = LocalizationManager.instance.GetLocalizedValue("COMMON.HOURS");
                }
                else if(timeSpan.Minutes > 0)
                {
                    currentTimeValue = localizedTxt.Replace("%TIME%", timeSpan.Minutes.ToString());
                    currentUnit = LocalizationManager.instance.GetLocalizedValue("COMMON.MINUTES");
                }
                else
                {
                    currentTimeValue = localizedTxt.Replace("%TIME%", timeSpan.Seconds.ToString());
                    currentUnit = LocalizationManager.instance.GetLocalizedValue("COMMON.SECONDS");
                }
                // %TIME% was filled above; %UNIT% gets the lower-cased localized unit name.
                _messageTMP.text = currentTimeValue.Replace("%UNIT%", currentUnit.ToLower());
            }
            yield return null;

            // Subtracts this frame's unscaled duration; the loop ends once the span is no longer
            // positive.
            timeSpan = timeSpan.Add(TimeSpan.FromSeconds(-Time.unscaledDeltaTime));
        }
        // Time is up: from now on closing quits instead of dismissing, and the countdown text is
        // cleared.
        _inSubscription = false;
        _displayInitializeMessage = false;
        _messageTMP.text = "";
    }
// ----------------------------------------------------------------------------------------
    private void CheckoutEvent(PurchaseData purchaseData)
    {
        // Kept so that OnPurchaseButton acts on the latest state.
        _purchaseData = purchaseData;
        switch (_purchaseData.state)
        {
            // Not paid, or the session expired: show the red error text and a Retry button.
            case PurchaseState.None:
            case PurchaseState.Created:
            case PurchaseState.Expired:
                DisplayRetryBuy();
                break;
            // Payment succeeded. A flagged error shows the error body; otherwise the button
            // becomes Done and the next press runs ExecutePurchase.
            case PurchaseState.Completed:
                if (purchaseData.isFSError)
                {
                    DisplayCompletedErrorBody();
                }
                else
                {
                    DisplayCompletedPurchase();
                }
                break;
            case PurchaseState.Done:
                // Any non-null error, even an empty string, shows the error body.
                if (purchaseData.error == null)
                    PopupsManager.instance.Close();
                else
                    DisplayCompletedErrorBody();
                break;
        }
    }
// ----------------------------------------------------------------------------------------
    private async void ExecutePurchase()
    {
        // Set to Done before the product step and saved afterward, so Initialize resumes such a
        // record by running this step again.
        _purchaseData.state = PurchaseState.Done;
        string error = await _productSO.Invoke();
        // A null or empty string from Invoke means success; any other string is stored as the
        // error.
        _purchaseData.isPurchaseError = !String.IsNullOrEmpty(error);
        if(_purchaseData.isPurchaseError)
        {
            _purchaseData.error = (error == null? "" : error);
        }
        // Saved on both success and failure, before the view changes.
        await PurchaseManager.instance.UpdatePurchase(_purchaseData);
        //just complete purchase.
        if (_purchaseData.isPurchaseError)
        {
            DisplayCompletedErrorBody();
            return;
        }
        // Success: clear the in-task flag set by DisplayInProcess, then close.
        MainManager.instance.SetInTask(false);
        PopupsManager.instance.Close();
    }
// ----------------------------------------------------------------------------------------
    private void DisplayToBuy()
    {
        _messageTMP.text = "";
        //body
        _buttonLabel.text = String.Format("{0}{1}",_productSO.price,_productSO.currency);
        
        MainManager.instance.SetInTask(false);
    }
// ----------------------------------------------------------------------------------------
    public void DisplayInProcess()
    {
        _messageTMP.color = new Color(1.0f, 1.0f, 1.0f);
        // Shown both while checkout opens and while the product step runs; the in-task flag stays
        // set until a later Display method or ExecutePurchase clears it.
        _messageTMP.text = LocalizationManager.instance.GetLocalizedValue("PURCHASE.IN_PROGRESS");

        MainManager.instance.SetInTask(true);
    }
// ----------------------------------------------------------------------------------------
    public void DisplayRetryBuy()
    {
        _messageTMP.color = new Color(1.0f, 0.0f, 0.0f);
        _messageTMP.text = LocalizationManager.instance.GetLocalizedValue("PURCHASE.ERROR");
        //body
        _buttonLabel.text = LocalizationManager.instance.GetLocalizedValue("COMMON.RETRY").ToUpper();

        MainManager.instance.SetInTask(false);
    }
// ----------------------------------------------------------------------------------------
    private void DisplayCompletedPurchase()
    {
        _messageTMP.text = "";
        //body
        _buttonLabel.text = LocalizationManager.instance.GetLocalizedValue("COMMON.DONE").ToUpper();

        MainManager.instance.SetInTask(false);
    }
// ----------------------------------------------------------------------------------------
    private void DisplayCompletedErrorBody()
    {
        // Swaps the main body for the error body; after this, OnPurchaseButton treats any press as
        // closing without buying.
        _mainBody.SetActive(false);
        Color color = new Color(1.0f, 0.0f, 0.0f);
        _frameImage.color = color;
        _messageTMP.color = color;
        _messageTMP.text = LocalizationManager.instance.GetLocalizedValue("PURCHASE.ERROR");

        _errorBody.SetActive(true);

        MainManager.instance.SetInTask(false);
    }
// ----------------------------------------------------------------------------------------
    public void OnPurchaseButton()
    {
        // With the main body hidden, the error body is showing and the button only closes.
        if (_mainBody.activeSelf)
        {
            switch (_purchaseData.state)
            {
                case PurchaseState.None:
                    // Stops the countdown from overwriting the in-progress text, then opens
                    // checkout for one unit.
                    _displayInitializeMessage = false;
                    DisplayInProcess();
                    _checkout.Buy(_productSO, 1);
                    break;
                case PurchaseState.Completed:
                    // Paid but the product step has not run yet.
                    DisplayInProcess();
                    ExecutePurchase();
                    break;
            }
        }
        else
        {
            OnCloseWithoutBuy();
        }
    }
// ----------------------------------------------------------------------------------------
    public void OnCloseWithoutBuy()
    {
        // While the countdown is still running only the popup closes; otherwise the application
        // quits.
        if(_inSubscription)
        {
            PopupsManager.instance.Close();
        }
        else
        {
            Application.Quit();
        }
    }
}
