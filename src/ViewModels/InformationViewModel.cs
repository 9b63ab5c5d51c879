/*
 * Backs the information page: it shows the app's version and offers sharing, links, the purchase
 * page and the settings. It also handles two maintenance actions. The first wipes every stored
 * unlock and tells listeners through the messenger. The second copies settings from an older
 * install's migration record into the current settings and then asks the user to restart.
 * Migrations are read once at construction, so the list and HasSpecialMigrations stay fixed for
 * the view model's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Helpers;
using GenshinCompanion.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>About the app: its version, sharing it, its links, migrations of older installs, the way to the settings.</summary>
    public class InformationViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _appSettings;
        private readonly IMvxMessenger _messenger;

        public InformationViewModel(IMvxNavigationService navigationService, IAppSettings appSettings, IMvxMessenger messenger, ICoreService coreService)
        {
            _navigationService = navigationService;
            _appSettings = appSettings;
            _messenger = messenger;
            // Read once and copied into a list here. Migrations that appear later are not picked
            // up until a new view model is made.
            SpecialMigrations = coreService.GetSpecialMigrations().ToList();

            RemoveInAppPurchasesCommand = new MvxAsyncCommand(RemoveInAppPurchases);
            SpecialMigrationCommand = new MvxAsyncCommand<SpecialMigration>(RunSpecialMigration);
            ShareAppCommand = new MvxAsyncCommand(() => _navigationService.Navigate<ShareAppViewModel>());
            ShowTranslationProjectCommand = new MvxAsyncCommand(() => Browser.OpenAsync(Metadata.TranslationProjectUrl));
            ShowMoreFromDeveloperCommand = new MvxAsyncCommand(() => Browser.OpenAsync(Metadata.MoreFromDeveloperUrl));
            ShowInAppPurchasesCommand = new MvxAsyncCommand(() => _navigationService.Navigate<InAppPurchasingViewModel>());
            SettingsCommand = new MvxAsyncCommand(() => _navigationService.Navigate<SettingsViewModel>());
        }

        public string Version => AppInfo.VersionString;

        /// <summary>
        /// Hides the purchase entry on platforms where the billing plugin reports no support.
        /// </summary>
        public bool CanUseInAppPurchases => CrossInAppBilling.IsSupported;

        /// <summary>A test build: its version names itself beta, e.g. "2.1.0-beta3".</summary>
        public bool IsBeta => AppInfo.VersionString.IndexOf("beta", StringComparison.OrdinalIgnoreCase) >= 0;

        public IReadOnlyList<SpecialMigration> SpecialMigrations { get; }

        public bool HasSpecialMigrations => SpecialMigrations.Count > 0;

        /// <summary>
        /// An empty or missing project link hides the translation entry.
        /// </summary>
        public bool HasTranslationProject => !string.IsNullOrEmpty(Metadata.TranslationProjectUrl);

        public IMvxAsyncCommand RemoveInAppPurchasesCommand { get; }
        public IMvxAsyncCommand SpecialMigrationCommand { get; }
        public IMvxAsyncCommand ShareAppCommand { get; }
        public IMvxAsyncCommand ShowTranslationProjectCommand { get; }
        public IMvxAsyncCommand ShowMoreFromDeveloperCommand { get; }
        public IMvxAsyncCommand ShowInAppPurchasesCommand { get; }
        public IMvxAsyncCommand SettingsCommand { get; }

        /// <summary>
        /// Resets every purchase-related setting to its locked state, with empty sets rather than
        /// nulls so readers need no null checks.
        /// </summary>
        private async Task RemoveInAppPurchases()
        {
            _appSettings.PurchasedUnlocks = new HashSet<string>();
            _appSettings.RemoveAds = false;
            _appSettings.IsAboUnlock = false;
            _appSettings.UnlockVerifyData = new SafeDictionary<string, string>();
            // Settings are changed before either event is published, so listeners that read them
            // on the event already see the cleared state. Unlock listeners hear first, then the
            // ads listeners.
            await _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlocksChanged));
            await _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.RemoveAds));
        }

        /// <summary>Takes over the older install's own choices (the settings that have a default), then asks for a restart.</summary>
        private async Task RunSpecialMigration(SpecialMigration migration)
        {
            // Each named value of the migration record is considered in turn.
            foreach (var setting in migration.Settings.Properties())
            {
                // Unlocks have no default and the server address stays this install's, so neither is taken over.
                if (!_appSettings.DefaultUserValues.ContainsKey(setting.Name) || setting.Name == nameof(IAppSettings.ServerAddress)) continue;
                // The setting's name is looked up as a property of the settings interface, and its
                // value is converted to that property's own type before being set.
                var property = typeof(IAppSettings).GetProperty(setting.Name);
                property.SetValue(_appSettings, setting.Value.ToObject(property.PropertyType));
            }
            // Only tells the user to restart; the copied settings are already stored at this
            // point, and nothing here restarts the app.
            await Application.Current.MainPage.DisplayAlert(AppResources.MigrationService_Special_RestartProcess, AppResources.AlertDialog_Message_MigrationRestart, AppResources.AlertDialog_Action_OK);
        }
    }
}
