/*
 * Lets the user upload all save data to the server and get back a sync id, or download the data
 * stored under an id and replace the local data with it. Both commands run through Transfer, which
 * sets a busy flag, turns errors into alerts and clears the flag afterwards. The two Allowed
 * properties derive from that flag and the id.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>Moves the save data between installs through the server, under a sync id.</summary>
    public class CrossPlatformSyncViewModel : MvxViewModel
    {
        private readonly IHttpClientService _httpClientService;
        private readonly ISaveDataService _saveDataService;
        private readonly IMvxNavigationService _navigationService;
        private string _syncId;
        /// <summary>
        /// True while a transfer runs; it is set only through SetTransferring, so the Allowed
        /// properties are refreshed with it.
        /// </summary>
        private bool _transferring;

        public CrossPlatformSyncViewModel(IHttpClientService httpClientService, ISaveDataService saveDataService, IMvxNavigationService navigationService)
        {
            _httpClientService = httpClientService;
            _saveDataService = saveDataService;
            _navigationService = navigationService;
            UploadCommand = new MvxAsyncCommand(() => Transfer(Upload));
            DownloadCommand = new MvxAsyncCommand(() => Transfer(Download));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string SyncID
        {
            get => _syncId;
            set
            {
                SetProperty(ref _syncId, value);
                // DownloadAllowed depends on the id, so it is raised here too.
                RaisePropertyChanged(nameof(DownloadAllowed));
            }
        }

        public bool UploadAllowed => !_transferring;

        /// <summary>
        /// An id of only whitespace counts as empty, e.g. "  " disables download.
        /// </summary>
        public bool DownloadAllowed => !_transferring && !string.IsNullOrWhiteSpace(SyncID);

        public IMvxAsyncCommand UploadCommand { get; }
        public IMvxAsyncCommand DownloadCommand { get; }
        public IMvxAsyncCommand CloseCommand { get; }

        private async Task Upload()
        {
            // The id the server returns is stored in SyncID and put into the success message.
            SyncID = await _httpClientService.UploadSaveData(_saveDataService.GetAll());
            await Alert(AppResources.AlertDialog_Title_Success, string.Format(AppResources.CrossPlatformSyncViewModel_AlertMessage_KeepTrackOfYourSyncIDInfo, SyncID));
        }

        private async Task Download()
        {
            // The id is trimmed before the request, and the local data is replaced only after the
            // download returns, so a failed download leaves it as it was.
            _saveDataService.ReplaceAll(await _httpClientService.DownloadSaveData(SyncID.Trim()));
            await Alert(AppResources.AlertDialog_Title_Success, AppResources.CrossPlatformSyncViewModel_AlertMessage_ProgressRestored);
        }

        /// <summary>Runs one transfer at a time; a failure is reported and changes nothing.</summary>
        private async Task Transfer(Func<Task> transfer)
        {
            SetTransferring(true);
            try
            {
                await transfer();
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                await Alert(AppResources.AlertDialog_Title_Error, Translate("CrossPlatformSyncViewModel_AlertMessage_UnknownSyncID"));
            }
            catch (Exception e)
            {
                // Any other failure is sent to App Center crash reporting before the generic
                // alert.
                Crashes.TrackError(e);
                await Alert(AppResources.AlertDialog_Title_Error, Translate("CrossPlatformSyncViewModel_AlertMessage_TransferFailed"));
            }
            finally
            {
                // Runs on success and failure alike, so UploadAllowed is true again and
                // DownloadAllowed is true again when an id is present.
                SetTransferring(false);
            }
        }

        private void SetTransferring(bool transferring)
        {
            _transferring = transferring;
            RaisePropertyChanged(nameof(UploadAllowed));
            RaisePropertyChanged(nameof(DownloadAllowed));
        }

        private static string Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

        private static Task Alert(string title, string message)
            => Application.Current.MainPage.DisplayAlert(title, message, AppResources.AlertDialog_Action_OK);
    }
}
