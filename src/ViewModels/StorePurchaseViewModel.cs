using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>
    /// What the pages that sell products share: the overlay while the store works and its result,
    /// and the sponsor fields checked before a listed tip is bought.
    /// </summary>
    public abstract class StorePurchaseViewModel : MvxViewModel
    {
        private static readonly Regex MailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly TimeSpan ResultShownFor = TimeSpan.FromSeconds(3);

        protected readonly IInAppPurchaseService Purchases;
        private bool _allowExecution = true, _showInfoBackground, _showLoading, _showMessage, _listAsSponsor;
        private string _message, _name, _mail;
        private int _results;

        protected StorePurchaseViewModel(IInAppPurchaseService purchases)
        {
            Purchases = purchases;
            ToggleCheckboxCommand = new MvxCommand<CheckBox>(checkBox => checkBox.IsChecked = !checkBox.IsChecked);
        }

        /// <summary>False while a store call runs.</summary>
        public bool AllowExecution { get => _allowExecution; set => SetProperty(ref _allowExecution, value); }
        public bool ShowInfoBackground { get => _showInfoBackground; set => SetProperty(ref _showInfoBackground, value); }
        public bool ShowLoading { get => _showLoading; set => SetProperty(ref _showLoading, value); }
        public bool ShowMessage { get => _showMessage; set => SetProperty(ref _showMessage, value); }
        public string Message { get => _message; set => SetProperty(ref _message, value); }
        public bool ListAsSponsor { get => _listAsSponsor; set => SetProperty(ref _listAsSponsor, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Mail { get => _mail; set => SetProperty(ref _mail, value); }

        /// <summary>Flips the checkbox it is given (a tap on the checkbox's label).</summary>
        public IMvxCommand ToggleCheckboxCommand { get; }

        /// <summary>The products the page shows; their purchased state is refreshed after each store call.</summary>
        protected abstract IEnumerable<PurchasableProduct> ShownProducts { get; }

        /// <summary>Loads the products through <paramref name="load"/> (answering how many came); none is the store's failure.</summary>
        protected Task LoadProducts(Func<Task<int>> load)
            => RunStoreCall(AppResources.ProgressDialog_LoadingProducts, async () => await load() == 0 ? AppResources.InAppPurchase_ErrorConnectingStore : null);

        /// <summary>Buys a product; a tip to be listed needs a sponsor name and mail first.</summary>
        protected Task Buy(string productId)
        {
            var listed = ListAsSponsor && InAppPurchaseService.IsTip(productId);
            if (listed && string.IsNullOrWhiteSpace(Name)) ShowResult(AppResources.InAppPurchasingViewModel_Sponsor_InvalidName);
            else if (listed && !MailPattern.IsMatch(Mail?.Trim() ?? string.Empty)) ShowResult(AppResources.InAppPurchasingViewModel_Sponsor_InvalidMail);
            else return RunStoreCall(AppResources.ProgressDialog_PurchaseProduct, () => Purchases.Purchase(productId, listed ? Name.Trim() : null, listed ? Mail.Trim() : null));
            return Task.CompletedTask;
        }

        /// <summary>Shows the overlay with <paramref name="progress"/> while the call runs, then the message it answers (null: none).</summary>
        protected async Task RunStoreCall(string progress, Func<Task<string>> call)
        {
            if (!AllowExecution) return;
            AllowExecution = false;
            Message = progress;
            ShowMessage = ShowLoading = ShowInfoBackground = true;
            string result;
            try
            {
                result = await call();
                foreach (var product in ShownProducts) product.Purchased = Purchases.IsPurchased(product.Identifier);
            }
            finally
            {
                AllowExecution = true;
                ShowLoading = false;
            }
            if (result != null) ShowResult(result);
            else ShowInfoBackground = ShowMessage = false;
        }

        /// <summary>Shows a result in the overlay for a few seconds.</summary>
        protected virtual async void ShowResult(string message)
        {
            var shown = ++_results;
            Message = message;
            ShowMessage = ShowInfoBackground = true;
            await Task.Delay(ResultShownFor);
            if (shown == _results && AllowExecution) ShowInfoBackground = ShowMessage = false;
        }
    }
}
