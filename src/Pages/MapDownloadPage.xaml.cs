/*
 * Keeps the map download page's ad banner and content grid inside the device's safe-area margins.
 * The margins are recalculated when the page appears, when the device reports new margins, and
 * when an ads-removal event arrives while the RemoveAds setting is on. Both subscriptions are made
 * in OnAppearing and released in OnDisappearing.
 */
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapDownloadPage : MvxContentPage<MapDownloadViewModel>
    {
        readonly IDeviceInfoService _deviceInfo;
        readonly IMvxMessenger _messenger;
        /// <summary>
        /// Holds the AppEvent subscription only while the page is visible, and is null otherwise so
        /// OnDisappearing unsubscribes at most once.
        /// </summary>
        MvxSubscriptionToken _subscriptionToken;
        public MapDownloadPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A strong reference keeps the handler alive until it is explicitly unsubscribed in
            // OnDisappearing.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                // The setting is read when the event arrives, so a RemoveAds event leaves the
                // layout unchanged unless the setting is actually on.
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong);
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applies the margins right away, before any change event or message arrives.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // With ads shown, the banner takes the bottom inset. With ads removed, the banner area
            // collapses to zero height and is emptied, and the content grid takes the bottom inset
            // instead.
            if (!Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                ContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();
                ContentGrid.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
            }
        }
    }
}
