// Stands in for Plugin.InAppBilling's public types: item and purchase kinds, products, purchases, errors.
using System;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, InAppPurchaseConsumable, Subscription }

    /// <summary>
    /// Only two states are declared here, while the library's PurchaseState has more, such as
    /// Canceled and Restored.
    /// </summary>
    public enum PurchaseState { Purchased, Pending }

    public enum PurchaseError
    {
        PaymentNotAllowed,
        InvalidProduct,
        AlreadyOwned
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }

        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public bool IsAcknowledged { get; set; }

        public string OriginalJson { get; set; }

        public string Signature { get; set; }

        internal InAppBillingPurchase Copy() => (InAppBillingPurchase)MemberwiseClone();
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message)
            : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }
}
