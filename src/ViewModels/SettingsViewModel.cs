using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The user's settings; each choice is an enum value's index in its list of names, stored at once.</summary>
    public class SettingsViewModel : MvxViewModel
    {
        private readonly IAppSettings _appSettings;
        private readonly IThemeService _themeService;
        private readonly List<Mode> _modes;

        public SettingsViewModel(IMvxNavigationService navigationService, IAppSettings appSettings, IThemeService themeService, IModeDatabaseRepository modes)
        {
            _appSettings = appSettings;
            _themeService = themeService;
            _modes = modes.GetAll();
            Modes = _modes.Select(m => m.Name).ToList();
            ShowModeSaveSyncCommand = new MvxAsyncCommand(() => navigationService.Navigate<ModeSaveSyncViewModel>());
            ShowCrossPlatformSyncCommand = new MvxAsyncCommand(() => navigationService.Navigate<CrossPlatformSyncViewModel>());
            ShowDataPrivacySettingsCommand = new MvxAsyncCommand(() => navigationService.Navigate<DataPrivacySettingsViewModel>());
            ShowUsedSoftwareCommand = new MvxAsyncCommand(() => navigationService.Navigate<UsedSoftwareViewModel>());
            ShowInAppPurchasesCommand = new MvxAsyncCommand(() => navigationService.Navigate<InAppPurchasingViewModel>());
        }

        public IReadOnlyList<string> AppThemes { get; } = Names<Theme>("Theme_{0}_Name");
        public IReadOnlyList<string> MapInteractions { get; } = Names<MapInteraction>("MapInteraction_{0}_Name");
        public IReadOnlyList<string> MapLevelSelectors { get; } = Names<MapLevelSelector>("MapLevelSelector_{0}_Name");

        /// <summary>The theme, applied (recolouring the app) and stored as soon as it is chosen; with no unlock held (the start-up check would reset it), only the default.</summary>
        public int SelectedAppTheme
        {
            get => (int)_appSettings.SelectedAppTheme;
            set
            {
                if (value != (int)Theme.Default && !_appSettings.PurchasedUnlocks.Any())
                {
                    Refuse(nameof(SelectedAppTheme));
                    return;
                }
                _themeService.ApplyTheme((Theme)value, true);
                RaisePropertyChanged();
            }
        }

        /// <summary>The names of the map data's modes.</summary>
        public IReadOnlyList<string> Modes { get; }

        /// <summary>The active mode; a mode still locked (as the start-up check counts it) is refused.</summary>
        public int ActiveMode
        {
            get => _modes.FindIndex(m => m.Id == _appSettings.ActiveMode);
            set
            {
                if (value < 0) return;
                var lockedModes = Metadata.GetDefaultLockedModes();
                lockedModes.ExceptWith(_appSettings.PurchasedUnlocks.Where(u => u.StartsWith("mode")).Select(u => u.Split(new[] { ':' }, 2).Last()));
                if (lockedModes.Contains(_modes[value].Id))
                {
                    Refuse(nameof(ActiveMode));
                    return;
                }
                _appSettings.ActiveMode = _modes[value].Id;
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

        /// <summary>Whether the user's map reports are sent to the server.</summary>
        public bool UserSync
        {
            get => _appSettings.UserSync;
            set => _appSettings.UserSync = value;
        }

        public IMvxAsyncCommand ShowModeSaveSyncCommand { get; }
        public IMvxAsyncCommand ShowCrossPlatformSyncCommand { get; }
        public IMvxAsyncCommand ShowDataPrivacySettingsCommand { get; }
        public IMvxAsyncCommand ShowUsedSoftwareCommand { get; }
        public IMvxAsyncCommand ShowInAppPurchasesCommand { get; }

        /// <summary>Says the choice is locked and puts the picker back.</summary>
        private void Refuse(string property)
        {
            // Put back once the picker's own change is done; at once, the two would keep undoing each other.
            Device.BeginInvokeOnMainThread(() => RaisePropertyChanged(property));
            _ = Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_FunctionLocked, AppResources.AlertDialog_Message_FunctionLocked, AppResources.AlertDialog_Action_OK);
        }

        private static IReadOnlyList<string> Names<TEnum>(string key) where TEnum : Enum
            => Enum.GetNames(typeof(TEnum)).Select(name => new TranslateExtension { Text = string.Format(key, name) }.ProvideValue(null)).ToList();
    }
}
