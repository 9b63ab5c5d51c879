/*
 * Starts both sponsor downloads in Initialize, before any tab exists, and hands each pending task
 * to its tab so the tab awaits that download instead of fetching again. When the root first
 * appears, the base class calls OpenTabs, which opens the two sponsor tabs and then the tips tab.
 * Only after that does it wait on both downloads, so one error alert covers a failure of either.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>
    /// The sponsors' tabbed root: downloads the sponsors of this app and of all apps, and opens
    /// their tabs and the tips tab when it first appears.
    /// </summary>
    public class SponsorRootViewModel : TabbedRootViewModel
    {
        private readonly IHttpClientService _httpClientService;
        private Task<List<Sponsor>> _thisApp, _allApps;

        public SponsorRootViewModel(IMvxNavigationService navigationService, IHttpClientService httpClientService)
            : base(navigationService)
        {
            _httpClientService = httpClientService;
        }

        public override Task Initialize()
        {
            _thisApp = _httpClientService.GetSponsors(Metadata.SponsorAppKey);
            // Null is the key passed for the list of all apps.
            _allApps = _httpClientService.GetSponsors(null);
            return base.Initialize();
        }

        protected override async Task OpenTabs()
        {
            await NavigationService.Navigate<SponsorViewModel, SponsorViewModel.SponsorList>(new SponsorViewModel.SponsorList(false, _thisApp));
            await NavigationService.Navigate<SponsorViewModel, SponsorViewModel.SponsorList>(new SponsorViewModel.SponsorList(true, _allApps));
            await NavigationService.Navigate<SponsorPurchaseViewModel>();
            try
            {
                // WhenAll throws if either download failed, so a single alert is shown even when
                // both fail; each tab also catches its own failure and shows an empty list.
                await Task.WhenAll(_thisApp, _allApps);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_Error,
                    AppResources.SponsorRootViewModel_Initialize_DownloadError_Message, AppResources.AlertDialog_Action_OK);
            }
        }
    }
}
