// Stands in for Plugin.InAppBilling (the app store's billing service): it answers unpaid.
// Only a test's own call (StoreStandIn.AnswerPaidForTests) makes purchases go through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);

        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        private static readonly Lazy<IInAppBilling> Implementation = new Lazy<IInAppBilling>(() => new StoreBilling());

        /// <summary>
        /// Always true here, while the real plugin answers false on a platform it has no
        /// implementation for.
        /// </summary>
        public static bool IsSupported => true;

        public static IInAppBilling Current => Implementation.Value;
    }

    /// <summary>The store's switches. Only tests call this.</summary>
    public static class StoreStandIn
    {
        internal static readonly object Gate = new object();
        /// <summary>
        /// Owned purchases live only in this process's memory and are shared by every StoreBilling;
        /// the real store keeps them for the account across runs of the app.
        /// </summary>
        internal static readonly List<(ItemType Type, InAppBillingPurchase Purchase)> Owned = new List<(ItemType, InAppBillingPurchase)>();
        internal static bool Paid;

        /// <summary>Only tests call this: makes purchases go through (true) or end unpaid (false, the default).</summary>
        public static void AnswerPaidForTests(bool paid)
        {
            lock (Gate) Paid = paid;
        }

        /// <summary>Only tests call this: forgets every owned purchase and answers unpaid again.</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                Owned.Clear();
                Paid = false;
            }
        }
    }

    internal sealed class StoreBilling : IInAppBilling
    {
        private const string NoPaymentMessage = "No payment can be made on this device: no payment method is set up for this account.";

        /// <summary>
        /// Reports a connection without contacting anything, where the real plugin connects to the
        /// platform's billing service and can fail to.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var wanted = new HashSet<string>(productIds ?? Array.Empty<string>());
            IEnumerable<InAppBillingProduct> found = Catalogue.Entries
                .Where(e => e.Type == itemType && wanted.Contains(e.Product.ProductId))
                .Select(e => e.Product.Copy())
                .ToList();
            return Task.FromResult(found);
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (!Catalogue.Entries.Any(e => e.Type == itemType && e.Product.ProductId == productId))
                throw new InAppBillingPurchaseException(PurchaseError.InvalidProduct, $"Cannot find product {productId} of type {itemType}.");

            lock (StoreStandIn.Gate)
            {
                if (!StoreStandIn.Paid)
                    throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, NoPaymentMessage);

                if (StoreStandIn.Owned.Any(o => o.Purchase.ProductId == productId))
                    throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned, $"{productId} is already owned.");

                var orderId = "GPA." + RandomDigits(4) + "-" + RandomDigits(4) + "-" + RandomDigits(4) + "-" + RandomDigits(5);
                var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)).Replace('+', '-').Replace('/', '_');
                var json = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["productId"] = productId,
                    ["orderId"] = orderId,
                    ["purchaseToken"] = token
                });
                var purchase = new InAppBillingPurchase
                {
                    Id = orderId,
                    ProductId = productId,
                    PurchaseToken = token,
                    State = PurchaseState.Purchased,
                    IsAcknowledged = false,
                    OriginalJson = json,
                    // The store signs what it sends; the stand-in has no store key, so this is a digest of the data.
                    Signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)))
                };
                StoreStandIn.Owned.Add((itemType, purchase));
                return Task.FromResult(purchase.Copy());
            }
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (StoreStandIn.Gate)
            {
                IEnumerable<InAppBillingPurchase> owned = StoreStandIn.Owned
                    .Where(o => o.Type == itemType)
                    .Select(o => o.Purchase.Copy())
                    .ToList();
                return Task.FromResult(owned);
            }
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
        {
            lock (StoreStandIn.Gate)
            {
                // Subscriptions cannot be consumed; other owned purchases become buyable again.
                var index = StoreStandIn.Owned.FindIndex(o => o.Type != ItemType.Subscription
                    && o.Purchase.ProductId == productId && Matches(o.Purchase, transactionIdentifier));
                if (index < 0) return Task.FromResult(false);
                StoreStandIn.Owned.RemoveAt(index);
                return Task.FromResult(true);
            }
        }

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            lock (StoreStandIn.Gate)
            {
                var results = new List<(string Id, bool Success)>();
                foreach (var id in transactionIdentifier ?? Array.Empty<string>())
                {
                    var owned = StoreStandIn.Owned.Select(o => o.Purchase).FirstOrDefault(p => Matches(p, id));
                    if (owned != null) owned.IsAcknowledged = true;
                    results.Add((id, owned != null));
                }
                return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
            }
        }

        // A transaction is named by its order id or its purchase token.
        private static bool Matches(InAppBillingPurchase purchase, string transactionIdentifier) =>
            !string.IsNullOrEmpty(transactionIdentifier)
            && (purchase.Id == transactionIdentifier || purchase.PurchaseToken == transactionIdentifier);

        private static string RandomDigits(int count)
        {
            var digits = new StringBuilder(count);
            for (var i = 0; i < count; i++) digits.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
            return digits.ToString();
        }
    }
}
