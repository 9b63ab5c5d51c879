/*
 * Loads the tip products and buys them through the base class's overlay logic: Initialize starts
 * the load without awaiting it, and the purchase command passes the chosen product id to the base
 * Buy, which checks the sponsor name and mail first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using MvvmCross.Commands;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The sponsors' tab that sells the tips.</summary>
    public class SponsorPurchaseViewModel : StorePurchaseViewModel
    {
        public SponsorPurchaseViewModel(IInAppPurchaseService purchases) : base(purchases)
        {
            PurchaseCommand = new MvxAsyncCommand<string>(Buy);
        }

        public List<PurchasableProduct> TipProducts { get; private set; } = new List<PurchasableProduct>();
        public bool ContainsTipProducts => TipProducts.Count > 0;

        /// <summary>Buys the tip of the id it is given.</summary>
        public IMvxAsyncCommand PurchaseCommand { get; }

        /// <summary>
        /// These are the products whose purchased flag the base refreshes after each store call.
        /// </summary>
        protected override IEnumerable<PurchasableProduct> ShownProducts => TipProducts;

        public override Task Initialize()
        {
            _ = LoadProducts(async () =>
            {
                TipProducts = await Purchases.GetProducts(InAppPurchaseService.ProductIds(true));
                RaisePropertyChanged(nameof(TipProducts));
                RaisePropertyChanged(nameof(ContainsTipProducts));
                // The returned count lets the base treat an empty list as a failure to reach the
                // store.
                return TipProducts.Count;
            });
            return base.Initialize();
        }
    }
}
