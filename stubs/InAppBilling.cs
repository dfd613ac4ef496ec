// Stand-in for the Plugin.InAppBilling store service. It answers unpaid: it knows no product and no purchase, and no
// purchase goes through. Only a test's own call may put a product or a purchase into its lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Failed, PaymentPending }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public long MicrosPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public bool IsAcknowledged { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message) { }
    }

    public class InAppBillingImplementation
    {
        public List<InAppBillingProduct> Products { get; } = new List<InAppBillingProduct>();
        public List<InAppBillingPurchase> Purchases { get; } = new List<InAppBillingPurchase>();

        /// <summary>
        /// Always true here, with nothing to connect to.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            => Task.FromResult<IEnumerable<InAppBillingProduct>>(Products.Where(p => productIds.Contains(p.ProductId)).ToList());

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            var purchase = Purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
            if (purchase != null)
                purchase.IsAcknowledged = true;
            return Task.FromResult(purchase != null);
        }

        /// <summary>
        /// Always fails here, while the plugin's own PurchaseAsync asks the store and can return a
        /// purchase.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
            => Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException("No store is reachable: " + productId + " was not bought."));
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }
}
