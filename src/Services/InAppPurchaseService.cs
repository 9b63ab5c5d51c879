/*
 * Carries purchases between the store plug-in and the settings. Each public store method connects,
 * works and disconnects in a finally block, catching the failures of its work instead of throwing
 * them. A product's kind comes from Metadata: listed subscriptions, then tips with an empty unlock
 * list, then one-time unlocks. Activate turns a paid purchase into settings and publishes
 * AppEvents for removed ads and new unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Resources;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Plugin.InAppBilling;

namespace GenshinCompanion.Core.Services
{
    public class InAppPurchaseService : IInAppPurchaseService
    {
        private readonly IAppSettings _appSettings;
        private readonly IMvxMessenger _messenger;
        private readonly IHttpClientService _httpClientService;

        public InAppPurchaseService(IAppSettings appSettings, IMvxMessenger messenger, IHttpClientService httpClientService)
        {
            _appSettings = appSettings;
            _messenger = messenger;
            _httpClientService = httpClientService;
        }

        /// <summary>A tip unlocks nothing and is no subscription; it is bought again and again.</summary>
        public static bool IsTip(string productId)
            => !IsSubscription(productId) && Metadata.InAppPurchaseUnlockMapping[productId].Length == 0;

        /// <summary>The one-time products: the tips, or (false) those that unlock something.</summary>
        public static IEnumerable<string> ProductIds(bool tips)
            => Metadata.InAppPurchaseUnlockMapping.Keys.Where(id => !IsSubscription(id) && IsTip(id) == tips);

        /// <summary>
        /// Only products Metadata lists as subscriptions count; for them an empty unlock list never
        /// makes them a tip.
        /// </summary>
        private static bool IsSubscription(string productId) => Metadata.InAppPurchaseSubscriptionProductIdentifiers.Contains(productId);

        /// <summary>
        /// Tips are consumables, so the store lets them be bought again; other non-subscriptions
        /// are one-time purchases.
        /// </summary>
        private static ItemType TypeOf(string productId)
            => IsSubscription(productId) ? ItemType.Subscription : IsTip(productId) ? ItemType.InAppPurchaseConsumable : ItemType.InAppPurchase;

        private static string Text(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

        public async Task AcknowledgeConsumeOpenPurchases()
        {
            // The finally below disconnects this shared plug-in instance even when connecting
            // failed or the work threw.
            var billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync()) return;
                foreach (var itemType in new[] { ItemType.InAppPurchase, ItemType.InAppPurchaseConsumable, ItemType.Subscription })
                {
                    // Only completed purchases are handled; pending ones stay open for a later
                    // call. Unacknowledged ones are finalized first.
                    var open = (await billing.GetPurchasesAsync(itemType)).Where(p => p.State == PurchaseState.Purchased).ToList();
                    foreach (var purchase in open.Where(p => !p.IsAcknowledged))
                        await billing.FinalizePurchaseAsync(purchase.Id);
                    // Each completed consumable is then consumed, whether acknowledged before or
                    // just now, so the same tip can be bought again.
                    if (itemType == ItemType.InAppPurchaseConsumable)
                        foreach (var purchase in open)
                            await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.Id);
                }
            }
            catch (Exception e)
            {
                // Failures are only tracked; the caller sees normal completion, and open purchases
                // stay for the next call.
                Crashes.TrackError(e);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Ids the store does not know are skipped; after a failed connection or an error the list
        /// is empty or holds those read so far.
        /// </summary>
        public async Task<List<PurchasableProduct>> GetProducts(IEnumerable<string> productIds)
        {
            var billing = CrossInAppBilling.Current;
            var products = new List<PurchasableProduct>();
            try
            {
                if (!await billing.ConnectAsync()) return products;
                foreach (var id in productIds)
                {
                    var info = (await billing.GetProductInfoAsync(TypeOf(id), id)).FirstOrDefault();
                    if (info == null) continue;
                    // The short id is the id without Metadata.ProductPrefix and names the resource
                    // keys, e.g. the prefix plus tip1 gives PURCHASE_TIP1_NAME and
                    // PURCHASE_TIP1_DESCRIPTION.
                    var shortId = id.Substring(Metadata.ProductPrefix.Length);
                    products.Add(new PurchasableProduct
                    {
                        Identifier = id,
                        ShortIdentifier = shortId,
                        Name = Text("PURCHASE_" + shortId.ToUpperInvariant() + "_NAME"),
                        Description = Text("PURCHASE_" + shortId.ToUpperInvariant() + "_DESCRIPTION"),
                        Price = info.LocalizedPrice,
                        Purchased = IsPurchased(id)
                    });
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            return products;
        }

        public bool IsPurchased(string productId)
        {
            var unlocks = Metadata.InAppPurchaseUnlockMapping[productId];
            var held = _appSettings.PurchasedUnlocks;
            // An empty unlock list, as tips have, is never purchased; otherwise every unlock must
            // be held, e.g. special:RemoveAds plus map counts only when the RemoveAds flag is true
            // and the set holds map.
            return unlocks.Length > 0 && unlocks.All(u => u == "special:RemoveAds" ? _appSettings.RemoveAds : held.Contains(u));
        }

        public async Task<string> Purchase(string productId, string sponsorName = null, string sponsorMail = null)
        {
            var billing = CrossInAppBilling.Current;
            InAppBillingPurchase purchase;
            try
            {
                if (!await billing.ConnectAsync()) return AppResources.InAppPurchase_ErrorConnectingStore;
                purchase = await billing.PurchaseAsync(productId, TypeOf(productId));
                // A pending payment is neither activated nor acknowledged here; a null purchase
                // falls to the next line, where its state formats as empty.
                if (purchase?.State == PurchaseState.Pending) return AppResources.InAppPurchase_ErrorPaymentPending;
                if (purchase?.State != PurchaseState.Purchased) return string.Format(AppResources.InAppPurchase_ErrorPurchasingProduct, purchase?.State.ToString());
                // Activation comes first: if the sponsor lookup or server call then fails, the
                // unlocks stay granted, the activation error is answered and acknowledging waits
                // for a later call.
                Activate(purchase);
                if (sponsorName != null && IsTip(productId))
                {
                    // MicrosPrice counts millionths of the currency unit, e.g. 1990000 becomes
                    // 1.99; First throws when the store returns no info.
                    var price = (await billing.GetProductInfoAsync(TypeOf(productId), productId)).First().MicrosPrice;
                    await _httpClientService.AddSponsor(sponsorName, sponsorMail, productId, price / 1000000m, Metadata.SponsorAppKey);
                }
            }
            catch (InAppBillingPurchaseException e)
            {
                // Plug-in purchase errors answer with their own message and are not tracked.
                return string.Format(AppResources.InAppPurchase_ErrorPurchasingProduct, e.Message);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return AppResources.InAppPurchase_ErrorPurchaseActivation;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            // Reached only on success; acknowledges the new purchase and consumes a tip,
            // connecting anew since the finally above disconnected.
            await AcknowledgeConsumeOpenPurchases();
            return AppResources.InAppPurchase_PurchaseSuccessful;
        }

        public async Task<string> Restore()
        {
            var billing = CrossInAppBilling.Current;
            var owned = new List<InAppBillingPurchase>();
            try
            {
                if (!await billing.ConnectAsync()) return AppResources.InAppPurchase_ErrorConnectingStore;
                // Consumed tips are not owned any more; only one-time products and subscriptions come back.
                foreach (var itemType in new[] { ItemType.InAppPurchase, ItemType.Subscription })
                    owned.AddRange((await billing.GetPurchasesAsync(itemType))
                        .Where(p => p.State == PurchaseState.Purchased && Metadata.InAppPurchaseUnlockMapping.ContainsKey(p.ProductId)));
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return AppResources.InAppPurchase_ErrorConnectingStore;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            // Nothing owned that the mapping knows gives the restore error; purchases of unknown
            // products were filtered out above.
            if (owned.Count == 0) return AppResources.InAppPurchase_ErrorRestoringProducts;
            try
            {
                // Activation runs after disconnecting; a failure stops at that purchase, and those
                // before it stay activated.
                owned.ForEach(Activate);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return AppResources.InAppPurchase_ErrorRestoreActivation;
            }
            return AppResources.InAppPurchase_RestoreSuccessful;
        }

        /// <summary>Grants a paid purchase's unlocks and keeps its verify data for the re-validation at start.</summary>
        private void Activate(InAppBillingPurchase purchase)
        {
            // Read, changed and assigned back through the setter; new verify data replaces the
            // product's earlier entry.
            var verifyData = _appSettings.UnlockVerifyData;
            // Keys match the server's verification call: signedData is the store's original JSON,
            // transactionId the purchase id.
            verifyData[purchase.ProductId] = JsonConvert.SerializeObject(new
            {
                signedData = purchase.OriginalJson,
                signature = purchase.Signature,
                productId = purchase.ProductId,
                transactionId = purchase.Id
            });
            _appSettings.UnlockVerifyData = verifyData;
            if (IsSubscription(purchase.ProductId)) _appSettings.IsAboUnlock = true;

            var unlocks = _appSettings.PurchasedUnlocks;
            var changed = false;
            foreach (var unlock in Metadata.InAppPurchaseUnlockMapping[purchase.ProductId])
            {
                // special:RemoveAds sets the flag instead of entering the set, and publishes its
                // event on each activation, even when the flag is already set.
                if (unlock == "special:RemoveAds")
                {
                    _appSettings.RemoveAds = true;
                    _ = _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.RemoveAds));
                }
                else changed |= unlocks.Add(unlock);
            }
            // HashSet.Add is true only for a new unlock, so re-activating an owned product neither
            // stores the set nor publishes UnlocksChanged.
            if (!changed) return;
            _appSettings.PurchasedUnlocks = unlocks;
            _ = _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlocksChanged));
        }
    }
}
