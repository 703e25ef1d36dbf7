// Stand-in for the card checkout service: no payment service is reached from here, so every order
// stays unpaid unless a test marks it paid through MarkPaid.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace NetCheckout
{
    /// <summary>
    /// Card checkout backend. Orders are created locally and answer unpaid: approval leaves them
    /// Created, and confirming an unpaid order expires it.
    /// </summary>
    public class StripeCheckout : ICheckout
    {
        private static readonly HashSet<string> _paidOrders = new HashSet<string>();

        private PurchaseData _order;

        public CheckoutClientType Type => CheckoutClientType.Stripe;

        /// <summary>For tests only: the order counts as paid from now on.</summary>
        public static void MarkPaid(string orderKey)
        {
            _paidOrders.Add(orderKey);
        }

        public void CreateOrder(PurchaseData purchaseData, UnityAction<PurchaseData> onComplete)
        {
            purchaseData.orderKey = Guid.NewGuid().ToString("N");
            purchaseData.state = PurchaseState.Created;
            _order = purchaseData;
            onComplete?.Invoke(purchaseData);
        }

        public void LaunchForApproval(UnityAction<PurchaseData> onComplete)
        {
            if (_order != null && IsPaid(_order.orderKey))
                _order.state = PurchaseState.GoToConfirme;
            onComplete?.Invoke(_order);
        }

        public void ConfirmPurchase(string orderId, UnityAction<PurchaseData> onComplete)
        {
            if (_order != null && _order.orderKey == orderId)
                _order.state = IsPaid(orderId) ? PurchaseState.Completed : PurchaseState.Expired;
            onComplete?.Invoke(_order);
        }

        public void GetOrderDetails(PurchaseData purchaseData, UnityAction<PurchaseData> onComplete)
        {
            if (IsPaid(purchaseData.orderKey) && (purchaseData.state == PurchaseState.Created || purchaseData.state == PurchaseState.GoToConfirme))
                purchaseData.state = PurchaseState.Completed;
            onComplete?.Invoke(purchaseData);
        }

        private static bool IsPaid(string orderKey) => !string.IsNullOrEmpty(orderKey) && _paidOrders.Contains(orderKey);
    }
}
