/*
 * Shows the tip products as a tab and buys the one tapped, relying on the shared store base for
 * loading, buying and showing results. Initialize hands the base a loader that fills Products and
 * returns their count. It starts that loader without waiting for it, so the tab opens before the
 * store answers. Purchase results reach the user through ShowResult as an alert.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using MvvmCross.Commands;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The tips tab; its page has no overlay, so results show as an alert.</summary>
    public class InAppPurchasingTipViewModel : StorePurchaseViewModel
    {
        public InAppPurchasingTipViewModel(IInAppPurchaseService purchases) : base(purchases)
        {
            // The page binds whole products, so the command unwraps the identifier before handing
            // it to the base's buy.
            PurchaseCommand = new MvxAsyncCommand<PurchasableProduct>(product => Buy(product.Identifier));
        }

        public List<PurchasableProduct> Products { get; private set; } = new List<PurchasableProduct>();

        /// <summary>Buys the product it is given.</summary>
        public IMvxAsyncCommand PurchaseCommand { get; }

        protected override IEnumerable<PurchasableProduct> ShownProducts => Products;

        public override Task Initialize()
        {
            // The loader's task is discarded. Products arrive later through the property-changed
            // notification rather than before Initialize completes.
            _ = LoadProducts(async () =>
            {
                // Asks for the same id set that the combined purchase page lists as tips.
                Products = await Purchases.GetProducts(InAppPurchaseService.ProductIds(true));
                RaisePropertyChanged(nameof(Products));
                // Returns the number of products found, so the base can tell an empty store answer
                // from a filled one.
                return Products.Count;
            });
            return base.Initialize();
        }

        /// <summary>
        /// The alert's task is dropped, so ShowResult returns at once instead of waiting for the
        /// user to dismiss it.
        /// </summary>
        protected override void ShowResult(string message)
            => _ = Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_State, message, AppResources.AlertDialog_Action_OK);
    }
}
