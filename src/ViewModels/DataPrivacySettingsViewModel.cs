/*
 * Edits and saves the user's data privacy choices: the save command stores them, switches App
 * Center analytics and crash reporting to match and closes the page.
 */
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Settings;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The user's data privacy choices; saving stores them and turns the tracking on or off.</summary>
    public class DataPrivacySettingsViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _appSettings;

        public DataPrivacySettingsViewModel(IMvxNavigationService navigationService, IAppSettings appSettings)
        {
            _navigationService = navigationService;
            _appSettings = appSettings;
            // Settings is read once here; SaveSettings writes this same object back.
            Settings = appSettings.DataPrivacySettings;
            SaveSettingsCommand = new MvxAsyncCommand(SaveSettings);
        }

        public DataPrivacySettings Settings { get; }

        public IMvxAsyncCommand SaveSettingsCommand { get; }

        private async Task SaveSettings()
        {
            _appSettings.DataPrivacySettings = Settings;
            // Each switch is awaited in turn after the choice is stored, so if one throws, the
            // page stays open with the choice already saved.
            await Analytics.SetEnabledAsync(Settings.AllowAnalyticsTracking);
            await Crashes.SetEnabledAsync(Settings.AllowCrashesTracking);
            await _navigationService.Close(this);
        }
    }
}
