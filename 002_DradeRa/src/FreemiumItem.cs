/*
 * Shows or hides its own GameObject by subscription status, according to the configured
 * FreemiumBehaviour. The check runs at Start and on each status change while the object is
 * enabled.
 */
using UnityEngine;

public class FreemiumItem : MonoBehaviour
{
    [SerializeField] private FreemiumBehaviour _freemiumBehaviour;

    void Start()
    {
        CheckVisibility(SubscriptionHandler.HasValidSubscription());
    }

    private void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += CheckVisibility;
    }

    private void OnDisable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged -= CheckVisibility;
    }

    private void CheckVisibility(bool isSubscriptionValid)
    {
        switch (_freemiumBehaviour)
        {
            case FreemiumBehaviour.OnWhenPremium:
                // Hiding triggers OnDisable, which drops the subscription, so a later status
                // change does not bring this object back by itself.
                gameObject.SetActive(isSubscriptionValid);
                break;
            case FreemiumBehaviour.OnWhenFree:
                gameObject.SetActive(!isSubscriptionValid);
                break;
        }
    }
}
