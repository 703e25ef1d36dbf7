/*
 * Toggles groups of objects by subscription status at Start and on each status change while
 * enabled. Plain objects are shown only on the free tier, and each listed item follows its own
 * FreemiumBehaviour. The component also opens the premium pop-up, with the HUD footer given as its
 * source.
 */
using System;
using UnityEngine;

public class FreemiumItemsHandler : MonoBehaviour
{
    [SerializeField] FreemiumItemData[] _freemiumObjects;
    [SerializeField] GameObject[] _freemiumGameObjects;

    private void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += CheckVisibility;
    }

    private void OnDisable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged -= CheckVisibility;
    }

    void Start()
    {
        CheckVisibility(SubscriptionHandler.HasValidSubscription());
    }

    private void CheckVisibility(bool isSubscriptionValid)
    {
        // This loop variable hides the component's gameObject property, so inside the loop it
        // refers to the array element.
        foreach (var gameObject in _freemiumGameObjects)
        {
            gameObject.SetActive(!isSubscriptionValid);
        }
        foreach (var item in _freemiumObjects)
        {
            // A behaviour other than the two handled leaves the item unchanged.
            switch (item.Behaviour)
            {
                case FreemiumBehaviour.OnWhenPremium:
                    item.GameObject.SetActive(isSubscriptionValid);
                    break;
                case FreemiumBehaviour.OnWhenFree:
                    item.GameObject.SetActive(!isSubscriptionValid);
                    break;
            }
        }
    }

    public void OpenGetPremiumPopUp()
    {
        GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp(PaywallSource.hudFooter); 
    }

    /// <summary>
    /// An inspector pair of an object and the behaviour that decides its visibility.
    /// </summary>
    [Serializable]
    struct FreemiumItemData
    {
        [SerializeField] GameObject _gameObject;
        [SerializeField] private FreemiumBehaviour _behaviour;

        public FreemiumBehaviour Behaviour  => _behaviour;

        public GameObject GameObject => _gameObject;
    }
}
