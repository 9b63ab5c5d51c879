/*
 * Lists the store's subscription products for the subscriptions tab, and offers restore, the
 * store's own subscription management, and the terms and privacy pages. Initialize loads the
 * products once. It maps each one to a PurchasableSubscription whose description is its tier's
 * translated features text when its short identifier starts with a known prefix, and the store's
 * own description otherwise. The list's setter does not notify, so Initialize raises the change
 * itself. The terms and privacy commands resolve fixed paths against the configured server
 * address, so that setting decides where they lead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The subscriptions tab: what the store offers, restore, and the store's subscription management.</summary>
    public class InAppPurchasingSubscriptionViewModel : MvxViewModel
    {
        /// <summary>The subscriptions sold in periods share their tier's features text.</summary>
        private static readonly Dictionary<string, string> TierFeatures = new Dictionary<string, string>
        {
            { "subfullunlock.", "PURCHASE_SUBUNLOCKALL_FEATURES" },
            { "suballfullunlock.", "PURCHASE_SUBGLOBALUNLOCKALL_FEATURES" }
        };

        private readonly IInAppPurchaseService _purchases;
        private readonly IAppSettings _appSettings;

        public InAppPurchasingSubscriptionViewModel(IInAppPurchaseService purchases, IAppSettings appSettings)
        {
            _purchases = purchases;
            _appSettings = appSettings;
            RestoreCommand = new MvxAsyncCommand(Restore);
            // Opens the store's subscription page for this app, naming the running package so the
            // store shows this app's subscriptions.
            ManageSubscriptionsCommand = new MvxAsyncCommand(() => Browser.OpenAsync("https://play.google.com/store/account/subscriptions?package=" + AppInfo.PackageName));
            // Resolves "terms" relative to the server address. A base ending in a slash keeps its
            // whole path and gains the segment; without the slash, its last path segment is
            // replaced.
            ShowTermsOfServiceCommand = new MvxAsyncCommand(() => Browser.OpenAsync(new Uri(new Uri(_appSettings.ServerAddress), "terms")));
            ShowPrivacyPolicyCommand = new MvxAsyncCommand(() => Browser.OpenAsync(new Uri(new Uri(_appSettings.ServerAddress), "privacy")));
            // The page keeps its terms popup hidden and nothing shows it, so there is nothing to hide.
            HideInfoCommand = new MvxCommand(() => { });
        }

        public List<PurchasableSubscription> Subscriptions { get; private set; } = new List<PurchasableSubscription>();
        public string SubscriptionTerms => AppResources.InAppPurchasingPage_Label_TermsOfService_PrivacyPolicy_Info;

        public IMvxAsyncCommand RestoreCommand { get; }
        public IMvxAsyncCommand ManageSubscriptionsCommand { get; }
        public IMvxAsyncCommand ShowTermsOfServiceCommand { get; }
        public IMvxAsyncCommand ShowPrivacyPolicyCommand { get; }
        public IMvxCommand HideInfoCommand { get; }

        public override async Task Initialize()
        {
            // The two prefixes are not prefixes of each other, so at most one tier matches. An
            // identifier beginning with "subfullunlock." gets the first tier's text; one matching
            // neither prefix keeps the store's description. The price is carried over as the tier
            // level.
            Subscriptions = (await _purchases.GetProducts(Metadata.InAppPurchaseSubscriptionProductIdentifiers)).Select(product => new PurchasableSubscription
            {
                Name = product.Name,
                Description = TierFeatures.Where(t => product.ShortIdentifier.StartsWith(t.Key))
                    .Select(t => new TranslateExtension { Text = t.Value }.ProvideValue(null)).FirstOrDefault() ?? product.Description,
                TierLevel = product.Price
            }).ToList();
            // Subscriptions has a plain auto setter that raises nothing, so the page only sees the
            // loaded list through this explicit notification.
            RaisePropertyChanged(nameof(Subscriptions));
        }

        private async Task Restore()
        {
            // The restore call yields the text to show, whether it succeeded or not; the alert
            // shows it unchanged under the state title.
            var message = await _purchases.Restore();
            await Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_State, message, AppResources.AlertDialog_Action_OK);
        }
    }
}
