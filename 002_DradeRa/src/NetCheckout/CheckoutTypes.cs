/*
 * Declares the checkout client contract: each implementation reports its client type and offers
 * order creation, approval launch, confirmation by order id and detail lookup, all answering
 * through a PurchaseData callback, plus a bool-and-object result delegate.
 */
using UnityEngine.Events;

namespace NetCheckout
{
    public enum CheckoutClientType
    {
        Stripe,
        UgCoin
    }

    public interface ICheckout
    {
        CheckoutClientType Type { get; }

        void CreateOrder(PurchaseData purchaseData, UnityAction<PurchaseData> onComplete);
        void LaunchForApproval(UnityAction<PurchaseData> onComplete);
        void ConfirmPurchase(string orderId, UnityAction<PurchaseData> onComplete);
        void GetOrderDetails(PurchaseData purchaseData, UnityAction<PurchaseData> onComplete);
    }

    public delegate void action(bool success, object data);
}
