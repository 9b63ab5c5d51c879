/*
 * Builds the menu from a fixed static list of entries, each pairing a translated title with the
 * view model type to open, and gives it to the view with a command that opens a chosen entry.
 * Before navigating, the command asks an active speedrun view model whether the current page may
 * be left, so a running speedrun can cancel the switch. MasterDetailViewModel uses the list's
 * order to pick the start page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The menu: the pages shown as details, by their page titles.</summary>
    public class MasterMenuViewModel : MvxViewModel
    {
        public class MenuEntry
        {
            public MenuEntry(string titleKey, Type viewModelType)
            {
                // The title is resolved once, when the static Entries array is initialized, and
                // the stored string does not change afterwards.
                Title = new TranslateExtension { Text = titleKey }.ProvideValue(null);
                ViewModelType = viewModelType;
            }

            public string Title { get; }
            public Type ViewModelType { get; }
        }

        /// <summary>The menu's entries in menu order; the first is the page shown at start.</summary>
        internal static readonly MenuEntry[] Entries =
        {
            new MenuEntry("MapPage_Title", typeof(MapViewModel)),
            new MenuEntry("CollectableRootPage_Title", typeof(CollectableRootViewModel)),
            new MenuEntry("CollectableMoreTabPage_Title", typeof(CollectableMoreTabViewModel)),
            new MenuEntry("EnemyRootPage_Title", typeof(EnemyViewModel)),
            new MenuEntry("TipsAndTricksPage_Title", typeof(TipsAndTricksViewModel)),
            new MenuEntry("StatisticPage_Title", typeof(StatisticViewModel)),
            new MenuEntry("SpeedrunPage_Title", typeof(SpeedrunViewModel)),
            new MenuEntry("MapDownloadPage_Title", typeof(MapDownloadViewModel)),
            new MenuEntry("InAppPurchasingPage_Title", typeof(InAppPurchasingViewModel)),
            new MenuEntry("InAppPurchasingTabsPage_Title", typeof(InAppPurchasingTabsViewModel)),
            new MenuEntry("SponsorRootPage_Title", typeof(SponsorRootViewModel)),
            new MenuEntry("InformationPage_Title", typeof(InformationViewModel))
        };

        private readonly IMvxNavigationService _navigationService;

        public MasterMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            ShowPageCommand = new MvxAsyncCommand<MenuEntry>(ShowPage);
        }

        /// <summary>
        /// Every instance returns the same static array, so entries are shared rather than rebuilt
        /// for each menu.
        /// </summary>
        public IReadOnlyList<MenuEntry> MenuEntries => Entries;

        public IMvxAsyncCommand ShowPageCommand { get; }

        /// <summary>Opens the entry's page once a speedrun going on the page shown may be left.</summary>
        private async Task ShowPage(MenuEntry entry)
        {
            var speedrun = FormsApp.GetCurrentActiveViewModel<SpeedrunViewModel>();
            // With no active speedrun view model the check is skipped; otherwise a false answer
            // cancels the navigation.
            if (speedrun != null && !await speedrun.ShouldNavigateNewPage()) return;
            await _navigationService.Navigate(entry.ViewModelType);
        }
    }
}
