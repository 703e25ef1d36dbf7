/*
 * Shows a paywall listing one offer element for each enabled monthly price, shortest duration
 * first. Awake rebuilds the list and forwards each element's checkout event to the base class, so
 * the processing state also follows checkouts started from the elements. Each plan answer, cached
 * then fresh, hands every element its own plan for trial info and then rebuilds the layout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GetPremiumPopUp : PaywallPopup
{
    [Header("Get Premium PopUp")]
    [SerializeField] private RectTransform _layoutToRebuild;
    [SerializeField] private RectTransform _offersLayoutParent;
    [SerializeField] private GameObject _subscriptionUIElementPrefab;

    private readonly List<SubscriptionOfferUI> _subscriptionPricesUI = new(); 

    protected override void Awake()
    {
        base.Awake();

        // Removes every child already under the offers parent, so only the generated entries
        // remain.
        foreach (Transform child in _offersLayoutParent)
        {
            DestroyImmediate(child.gameObject);
        }

        var sortedPrices = PricesTable.GetMonthlySubscriptionPrices().OrderBy(x => x.GetDurationDays()).ToList();

        foreach (var priceData in sortedPrices)
        {
            // Disabled prices get no element.
            if (!priceData.enabled)
                continue;

            var subscriptionUI = Instantiate(_subscriptionUIElementPrefab, _offersLayoutParent).GetComponent<SubscriptionOfferUI>();
            subscriptionUI.SetPrice(priceData);
            subscriptionUI.OnCheckoutLaunched += NotifyCheckoutLaunched;
            _subscriptionPricesUI.Add(subscriptionUI);
        }
    }

    private void Start()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutToRebuild);
    }

    protected override void OnPlansReceived(SubscriptionPlansResponse response, bool isFresh)
    {
        foreach (var subscriptionUI in _subscriptionPricesUI)
        {
            // Elements destroyed since Awake are skipped.
            if (!subscriptionUI)
                continue;

            // Each element looks up its plan by its own price key.
            subscriptionUI.UpdateOfferTrial(response.GetPlan(subscriptionUI.PriceKey));
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutToRebuild);
    }
}
