using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The user's settings; each choice is an enum value's index in its list of names, stored at once.</summary>
    public class SettingsViewModel : MvxViewModel
    {
        private readonly IAppSettings _appSettings;
        private readonly IThemeService _themeService;

        public SettingsViewModel(IMvxNavigationService navigationService, IAppSettings appSettings, IThemeService themeService)
        {
            _appSettings = appSettings;
            _themeService = themeService;
            ShowDataPrivacySettingsCommand = new MvxAsyncCommand(() => navigationService.Navigate<DataPrivacySettingsViewModel>());
            ShowUsedSoftwareCommand = new MvxAsyncCommand(() => navigationService.Navigate<UsedSoftwareViewModel>());
            ShowInAppPurchasesCommand = new MvxAsyncCommand(() => navigationService.Navigate<InAppPurchasingViewModel>());
        }

        public IReadOnlyList<string> AppThemes { get; } = Names<Theme>("Theme_{0}_Name");
        public IReadOnlyList<string> MapInteractions { get; } = Names<MapInteraction>("MapInteraction_{0}_Name");
        public IReadOnlyList<string> MapLevelSelectors { get; } = Names<MapLevelSelector>("MapLevelSelector_{0}_Name");

        /// <summary>The theme, applied (recolouring the app) and stored as soon as it is chosen.</summary>
        public int SelectedAppTheme
        {
            get => (int)_appSettings.SelectedAppTheme;
            set
            {
                _themeService.ApplyTheme((Theme)value, true);
                RaisePropertyChanged();
            }
        }

        public int MapInteraction
        {
            get => (int)_appSettings.MapInteraction;
            set => _appSettings.MapInteraction = (MapInteraction)value;
        }

        public int AddUserMarkerAction
        {
            get => (int)_appSettings.AddUserMarkerAction;
            set => _appSettings.AddUserMarkerAction = (MapInteraction)value;
        }

        public int MapLevelSelector
        {
            get => (int)_appSettings.MapLevelSelector;
            set => _appSettings.MapLevelSelector = (MapLevelSelector)value;
        }

        public bool ShowAddUserMarker
        {
            get => _appSettings.ShowAddUserMarker;
            set => _appSettings.ShowAddUserMarker = value;
        }

        public IMvxAsyncCommand ShowDataPrivacySettingsCommand { get; }
        public IMvxAsyncCommand ShowUsedSoftwareCommand { get; }
        public IMvxAsyncCommand ShowInAppPurchasesCommand { get; }

        private static IReadOnlyList<string> Names<TEnum>(string key) where TEnum : Enum
            => Enum.GetNames(typeof(TEnum)).Select(name => new TranslateExtension { Text = string.Format(key, name) }.ProvideValue(null)).ToList();
    }
}
