/*
 * Builds this install's share link from the server address and the identifier the core service
 * gives, then offers three commands on it: copy it to the clipboard and confirm with an alert,
 * pass it to the platform share sheet with a title and message, or close the page through the
 * navigation service.
 */
using System;
using System.Threading.Tasks;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>This install's share link on the server: each visit counts toward its affiliate unlocks.</summary>
    public class ShareAppViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public ShareAppViewModel(IMvxNavigationService navigationService, IAppSettings appSettings, ICoreService coreService)
        {
            _navigationService = navigationService;
            // A relative Uri replaces the base's last path segment unless the base ends with a
            // slash, so a server path ending in /api gives /share/<id> while one ending in /api/
            // gives /api/share/<id>.
            ShareUrl = new Uri(new Uri(appSettings.ServerAddress), "share/" + coreService.GetIdentifier()).AbsoluteUri;
            CopyUrlCommand = new MvxAsyncCommand(CopyUrl);
            ShareNowCommand = new MvxAsyncCommand(() => Share.RequestAsync(new ShareTextRequest
            {
                Title = AppResources.ShareAppViewModel_ShareOptions_ChooserTitle,
                Text = AppResources.ShareAppViewModel_ShareMessage_Title,
                Uri = ShareUrl
            }));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string ShareUrl { get; }

        public IMvxAsyncCommand CopyUrlCommand { get; }
        public IMvxAsyncCommand ShareNowCommand { get; }
        public IMvxAsyncCommand CloseCommand { get; }

        private async Task CopyUrl()
        {
            await Clipboard.SetTextAsync(ShareUrl);
            // This runs only after the clipboard write has finished; a null title shows the
            // message alone.
            await Application.Current.MainPage.DisplayAlert(null, AppResources.ShareAppViewModel_Clipboard_Label, AppResources.AlertDialog_Action_OK);
        }
    }
}
