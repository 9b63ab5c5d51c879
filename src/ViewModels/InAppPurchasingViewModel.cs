/*
 * Serves the combined purchase page: the products that unlock features and the tips, as two lists,
 * plus restore. Initialize hands the shared store base a loader that fetches both id sets one
 * after the other, notifies the lists and their derived flags, and returns the total count. The
 * loader runs without being awaited. Buying and restoring both go through the base, restore with
 * its own progress text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using MvvmCross.Commands;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The products that unlock something and the tips, with restore.</summary>
    public class InAppPurchasingViewModel : StorePurchaseViewModel
    {
        public InAppPurchasingViewModel(IInAppPurchaseService purchases) : base(purchases)
        {
            // Here the page binds the product id directly, unlike the tips tab, which passes whole
            // products.
            PurchaseCommand = new MvxAsyncCommand<string>(Buy);
            // Restore runs through the base's store-call wrapper with a restoring-progress text,
            // rather than calling the service bare.
            RestoreCommand = new MvxAsyncCommand(() => RunStoreCall(AppResources.ProgressDialog_RestoringPurchases, Purchases.Restore));
        }

        public List<PurchasableProduct> UnlockProducts { get; private set; } = new List<PurchasableProduct>();
        /// <summary>
        /// Derived from the list, so it changes only when the loader raises it along with
        /// UnlockProducts.
        /// </summary>
        public bool ContainsUnlockProducts => UnlockProducts.Count > 0;
        public List<PurchasableProduct> TipProducts { get; private set; } = new List<PurchasableProduct>();
        public bool ContainsTipProducts => TipProducts.Count > 0;

        /// <summary>Buys the product of the id it is given.</summary>
        public IMvxAsyncCommand PurchaseCommand { get; }
        public IMvxAsyncCommand RestoreCommand { get; }

        /// <summary>
        /// The base sees unlock products first, then tips.
        /// </summary>
        protected override IEnumerable<PurchasableProduct> ShownProducts => UnlockProducts.Concat(TipProducts);

        public override Task Initialize()
        {
            _ = LoadProducts(async () =>
            {
                // Unlock products are fetched before tips, each awaited in turn. A failure in the
                // first means no tips are fetched.
                UnlockProducts = await Purchases.GetProducts(InAppPurchaseService.ProductIds(false));
                TipProducts = await Purchases.GetProducts(InAppPurchaseService.ProductIds(true));
                // Both lists have silent setters, and the two Contains flags are computed from
                // them, so all four names must be raised for the page's sections to appear.
                foreach (var name in new[] { nameof(UnlockProducts), nameof(ContainsUnlockProducts), nameof(TipProducts), nameof(ContainsTipProducts) })
                    RaisePropertyChanged(name);
                // With, say, 2 unlock products and 3 tips, the loader reports 5.
                return UnlockProducts.Count + TipProducts.Count;
            });
            return base.Initialize();
        }
    }
}
