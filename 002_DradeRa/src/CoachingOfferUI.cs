using TMPro;
using UnityEngine;
using UnityEngine.UI;

// display a coaching offer card and start its checkout
public class CoachingOfferUI : MonoBehaviour
{
    // localization key for the CTA button label
    private const string GET_LOCALIZATION_KEY = "COMMON.GET";

    // unique id for a coaching offer (ex: versionName)
    [SerializeField]
    private string _documentId;
    
    // reference to the title, points, price and CTA button label of a coaching offer
    [SerializeField]
    private TextMeshProUGUI _titleText;
    
    [SerializeField]
    private TextMeshProUGUI _priceText;
    
    [SerializeField]
    private TextMeshProUGUI _buttonCTAText;
    
    [SerializeField]
    private CoachingOfferBulletPoint[] _bulletPoints;
    
    // reference to the loading spinner during payment process
    [SerializeField]
    private GameObject _loadingGameObject;
   
    // reference to the CTA button
    [SerializeField]
    private Button _getButton;
    
    // data source with the title, points and price
    private CoachingOfferData _data;
   
    // flag (prevents repeated taps during payment processing)
    private bool _isBillingBusy;

    private void OnEnable()
    {
        // update UI when the language is changed
        LocalizationManager.instance.OnChangeLanguage += RefreshTexts;
    }
    
    private void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= RefreshTexts;
    }
    
    // fill in all fields of the offer card
    private void Start()
    {
        // An unknown document id leaves _data null; the texts keep the prefab values and the CTA
        // is still wired.
        _data = PricesTable.GetCoachingOffer(_documentId);

        // prevent a crash
        if (_data != null)
        {
            RefreshTexts();
        }

        // With _data null a tap fails on PriceKey inside the try, and finally still releases the
        // busy lock.
        _getButton.onClick.AddListener(OnClickCTA);
    }
    
    // set the texts of the UI
    private void RefreshTexts()
    {
        // prevent a crash
        if (_data == null)
        {
            return;
        }
        
        // assign the title and price
        _titleText.text = _data.GetTitle();
        _priceText.text = _data.GetPrice();
        
        // set text of the label of the CTA button
        _buttonCTAText.text = _data.GetButtonLabel(GET_LOCALIZATION_KEY);
        
        // store offer points strings in an array to show only non empty ones
        string[] points = new[]
        {
            _data.GetPoint(_data.Point1),
            _data.GetPoint(_data.Point2),
            _data.GetPoint(_data.Point3)
        };

        // show or hide each bullet point
        for (int i = 0; i < _bulletPoints.Length; i++)
        {
            // flag to show the card
            bool hasValue = i < points.Length && !string.IsNullOrEmpty(points[i]);

            // apply show or hide state
            _bulletPoints[i].gameObject.SetActive(hasValue);
            
            // fill in the text of the bullet point only for the positions where it will be shown in the layout
            if (hasValue)
            {
                _bulletPoints[i].Setup(points[i]);
            }
        }

        // stop a pending rebuild of the layout
        StopCoroutine(nameof(RebuildLayoutNextFrame));
        
        // update the layout in the next frame
        StartCoroutine(nameof(RebuildLayoutNextFrame));
    }
    
    // handle user tap on CTA button
    public async void OnClickCTA()
    {
        // ignore if we waiting for payment response
        if (_isBillingBusy)
        {
            return;
        }
        
        // prevent clicks while we are waiting for the response
        _isBillingBusy = true;

        // activate loading icon if the reference has been set
        if (_loadingGameObject != null)
        {
            _loadingGameObject.SetActive(true);
        }

        try
        {
            // open the checkout page to complete the transaction
            await BillingService.OpenCheckoutAsync(_data.PriceKey, SoftwareURLs.GetCoachingLandingPageURL());

            // analytics after launching the checkout
            AnalyticsUg.CheckoutStarted(_data);
        }
        finally
        {
            // release UI, deactivate loading icon
            if (_loadingGameObject != null)
            {
                _loadingGameObject.SetActive(false);
            }
            
            // remove the lock of the CTA button
            _isBillingBusy = false;
        }
    }
    
    // avoid clipping the text of the first line during first compute of the layout
    // unity doesn't have enough information to know exactly how tall the offer card should be
    private System.Collections.IEnumerator RebuildLayoutNextFrame()
    {
        // wait 1 full frame so that all the layout and text updates are calculated before the layout's size is recomputed
        yield return null;

        // force the rebuild of the layout of the offer card
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
}
