/*
 * Shows the Android navigation tutorial once: its close command marks the tutorial as shown in the
 * settings and then closes the page through the navigation service.
 */
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Settings;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>Explains the navigation on Android; closing it records that it was shown.</summary>
    public class AndroidNavigationTutorialViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _appSettings;

        public AndroidNavigationTutorialViewModel(IMvxNavigationService navigationService, IAppSettings appSettings)
        {
            _navigationService = navigationService;
            _appSettings = appSettings;
            CloseCommand = new MvxAsyncCommand(Close);
        }

        public IMvxAsyncCommand CloseCommand { get; }

        private async Task Close()
        {
            // The flag is set before the close is awaited, so it stays set even if closing fails.
            _appSettings.AndroidNavigationTutorialShown = true;
            await _navigationService.Close(this);
        }
    }
}
