using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;

namespace GenshinCompanion.Core.Services
{
    public class InAppPurchaseService : IInAppPurchaseService
    {
        public async Task AcknowledgeConsumeOpenPurchases()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync()) return;
                foreach (var itemType in new[] { ItemType.InAppPurchase, ItemType.InAppPurchaseConsumable, ItemType.Subscription })
                {
                    var open = (await billing.GetPurchasesAsync(itemType)).Where(p => p.State == PurchaseState.Purchased).ToList();
                    foreach (var purchase in open.Where(p => !p.IsAcknowledged))
                        await billing.FinalizePurchaseAsync(purchase.Id);
                    if (itemType == ItemType.InAppPurchaseConsumable)
                        foreach (var purchase in open)
                            await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.Id);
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
        }
    }
}
