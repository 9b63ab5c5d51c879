/*
 * Lets the user choose which map data packages to download, fetches the chosen ones from the
 * server one after another, and imports them together. Initialize asks the server for the options.
 * Each option reports selection changes back, so the download button's state follows the
 * checkboxes. Connectivity events are followed only while the page is visible; they refresh the
 * mobile-data warning and the button. While a download runs, a flag keeps the button disabled, and
 * a finally block clears it even on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>Downloads the map data options the server offers and stores them in the database.</summary>
    public class MapDownloadViewModel : MvxViewModel
    {
        /// <summary>A download option; every option starts selected.</summary>
        public class Option : MvxNotifyPropertyChanged
        {
            /// <summary>
            /// Called after a real selection change, so the owner can re-evaluate whether the
            /// download may start.
            /// </summary>
            private readonly Action _selectionChanged;
            private bool _isSelected = true;

            public Option(string id, string nameKey, Action selectionChanged)
            {
                Id = id;
                Text = Translate(nameKey);
                _selectionChanged = selectionChanged;
            }

            public string Id { get; }
            public string Text { get; }

            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    // SetProperty returns false when the value is unchanged, so setting the same
                    // state twice does not call back.
                    if (SetProperty(ref _isSelected, value)) _selectionChanged();
                }
            }
        }

        private readonly IHttpClientService _httpClientService;
        private readonly IMapDataService _mapDataService;
        private List<Option> _options = new List<Option>();
        private bool _downloading;

        public MapDownloadViewModel(IHttpClientService httpClientService, IMapDataService mapDataService)
        {
            _httpClientService = httpClientService;
            _mapDataService = mapDataService;
            // Flips the tapped checkbox itself, so tapping the row's label behaves like tapping
            // the box.
            ToggleCheckboxCommand = new MvxCommand<CheckBox>(checkbox => checkbox.IsChecked = !checkbox.IsChecked);
            DownloadMapDataCommand = new MvxAsyncCommand(DownloadMapData);
        }

        public List<Option> Options
        {
            get => _options;
            private set
            {
                // HasMultipleOptions and AllowMapDownload are computed from the list, so replacing
                // it must raise them too.
                SetProperty(ref _options, value);
                RaisePropertyChanged(nameof(HasMultipleOptions));
                RaisePropertyChanged(nameof(AllowMapDownload));
            }
        }

        public bool HasMultipleOptions => Options.Count > 1;

        /// <summary>
        /// True whenever any active connection is cellular, even when Wi-Fi is also up.
        /// </summary>
        public bool ShowMobileConnectionWarning => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular);

        /// <summary>
        /// All three must hold: no download running, at least one option chosen, and internet
        /// access. With every option unchecked the button is disabled.
        /// </summary>
        public bool AllowMapDownload => !_downloading && Options.Any(o => o.IsSelected) && Connectivity.NetworkAccess == NetworkAccess.Internet;

        public IMvxCommand ToggleCheckboxCommand { get; }

        public IMvxAsyncCommand DownloadMapDataCommand { get; }

        public override async Task Initialize()
        {
            try
            {
                // Each option gets a callback that re-raises AllowMapDownload, since the option
                // itself cannot reach that property.
                Options = (await _httpClientService.GetMapDataOptions())
                    .Select(o => new Option(o.Id, o.Name, () => RaisePropertyChanged(nameof(AllowMapDownload)))).ToList();
            }
            catch (Exception e)
            {
                // On failure the options stay as they were (empty at first), so the download
                // button stays disabled and only the alert explains why.
                Crashes.TrackError(e);
                await Alert(AppResources.AlertDialog_Title_Error, Translate("MapDownloadViewModel_DownloadError_Message"));
            }
        }

        /// <summary>
        /// Subscribed on appearing and removed on disappearing, so a hidden page does not keep
        /// reacting, and each appearance adds exactly one handler.
        /// </summary>
        public override void ViewAppearing() => Connectivity.ConnectivityChanged += OnConnectivityChanged;

        public override void ViewDisappearing() => Connectivity.ConnectivityChanged -= OnConnectivityChanged;

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ShowMobileConnectionWarning));
            RaisePropertyChanged(nameof(AllowMapDownload));
        }

        private async Task DownloadMapData()
        {
            // Set first so the button disables before the first await, which prevents a second tap
            // from starting another download.
            SetDownloading(true);
            try
            {
                var files = new List<MapData>();
                // The selection is copied before the awaits so checkbox changes during the
                // download do not alter which files are fetched. Files are fetched one at a time.
                foreach (var option in Options.Where(o => o.IsSelected).ToList())
                    files.Add(await _httpClientService.GetMapData(option.Id));
                // Import happens only after every chosen file arrived. If any download throws,
                // nothing is imported.
                _mapDataService.Import(files);
                await Alert(AppResources.AlertDialog_Title_Success, Translate("MapDownloadViewModel_DownloadSuccess_Message"));
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await Alert(AppResources.AlertDialog_Title_Error, Translate("MapDownloadViewModel_DownloadError_Message"));
            }
            finally
            {
                // Clears the flag on success and failure alike; otherwise the button would stay
                // disabled after an error.
                SetDownloading(false);
            }
        }

        private void SetDownloading(bool downloading)
        {
            _downloading = downloading;
            RaisePropertyChanged(nameof(AllowMapDownload));
        }

        private static string Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

        private static Task Alert(string title, string message)
            => Application.Current.MainPage.DisplayAlert(title, message, AppResources.AlertDialog_Action_OK);
    }
}
