// Stand-in for the app store's billing (in-app purchases). There is no store here: every purchase
// is refused as not allowed, unless a test's own call has set Paid.
using System;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string Id { get; set; }
    }

    public class InAppBilling
    {
        /// <summary>
        /// Whether the store lets purchases through; only tests set it.
        /// </summary>
        public bool Paid { get; set; }

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (!Paid)
                throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed);
            return Task.FromResult(new InAppBillingPurchase { ProductId = productId, Id = Guid.NewGuid().ToString() });
        }
    }

    public static class CrossInAppBilling
    {
        public static InAppBilling Current { get; } = new InAppBilling();
    }
}
