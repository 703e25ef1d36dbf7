using UnityEngine.Events;

namespace NetCheckout
{
    /// <summary>
    /// Runs a purchase through one checkout backend: creates the order, sends the player to approve
    /// it, confirms it, and stores and reports every new state to the owner.
    /// </summary>
    public class Checkout
    {
        private readonly ICheckout _client;
        private readonly UnityAction<PurchaseData> _onEvent;

        public Checkout(ICheckout client, UnityAction<PurchaseData> onEvent)
        {
            _client = client;
            _onEvent = onEvent;
        }

        public void Buy(ProductBaseSO product, int quantity)
        {
            PurchaseData purchaseData = new PurchaseData(_client.Type)
            {
                productKey = product.key,
                productName = product.name,
                price = product.price,
                quantity = quantity,
                total = product.price * quantity,
                currency = product.currency,
                state = PurchaseState.None,
            };
            _client.CreateOrder(purchaseData, OnOrderCreated);
        }

        /// <summary>Asks the backend where a stored purchase stands now.</summary>
        public void LoadPurchaseData(PurchaseData purchaseData)
        {
            _client.GetOrderDetails(purchaseData, Report);
        }

        private async void OnOrderCreated(PurchaseData purchaseData)
        {
            await Store(purchaseData);
            _onEvent?.Invoke(purchaseData);
            // Only a created order goes on to approval; a failed one was reported as it is.
            if (purchaseData.state == PurchaseState.Created)
                _client.LaunchForApproval(OnApproval);
        }

        private void OnApproval(PurchaseData purchaseData)
        {
            if (purchaseData.state == PurchaseState.GoToConfirme)
                _client.ConfirmPurchase(purchaseData.orderKey, Report);
            else
                Report(purchaseData);
        }

        private async void Report(PurchaseData purchaseData)
        {
            await Store(purchaseData);
            _onEvent?.Invoke(purchaseData);
        }

        /// <summary>Saved before it is reported, so a failed save shows as isFSError.</summary>
        private static System.Threading.Tasks.Task Store(PurchaseData purchaseData)
        {
            return purchaseData == null ? System.Threading.Tasks.Task.CompletedTask : PlayerDB.SavePurchase(purchaseData);
        }
    }
}
