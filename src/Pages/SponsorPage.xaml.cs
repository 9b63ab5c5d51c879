/*
 * Keeps the sponsor page's ad banner and list inset by the device's left and right safe-area
 * margins, and collapses the ad area once ads are removed. The page subscribes to an app messenger
 * event and a device margin event when it is built or appears, and drops both when it disappears.
 * The subscription token doubles as the flag that prevents subscribing twice. Every trigger ends
 * in one method that reads the current margins and the RemoveAds setting and rewrites the layout.
 */
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Core.Services;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvxTabbedPagePresentation(Position = TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorPage : MvxContentPage<SponsorViewModel>
    {
        //Services
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Non-null while both the messenger subscription and the margin handler are attached; set
        /// and cleared together with them.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public SponsorPage()
        {
            //Services
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            InitializeComponent();

            // Subscribing here means the first OnAppearing finds the token set and only refreshes
            // the margins.
            AppearingLogic();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AppearingLogic();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            //Services
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

            if (_subscriptionToken != null)
            {
                // Clearing the token lets the next appearance attach both subscriptions again.
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        void AppearingLogic()
        {
            if (_subscriptionToken == null)
            {
                // Subscribe to be notified when ads are removed
                _subscriptionToken = _messenger
                    .Subscribe<AppEvent>((e) =>
                    {
                        // An event arriving while RemoveAds is still false leaves the layout
                        // unchanged.
                        if (e.Event == AppEvent.OccuredEvent.RemoveAds)
                        {
                            var appSettings = Mvx.IoCProvider.Resolve<IAppSettings>();
                            if (appSettings.RemoveAds == true)
                            {
                                UpdateSafeAreaMargins();
                            }
                        }
                    }, MvxReference.Strong);

                // Subscribe to be notified of device margin changes
                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            }

            //Update safe area margins
            UpdateSafeAreaMargins();
        }

        void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            // The page needs to respond to device margin changes
            UpdateSafeAreaMargins();
        }

        void UpdateSafeAreaMargins()
        {
            //Get device margins
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            //Update layout
            var options = Mvx.IoCProvider.Resolve<IAppSettings>();
            // For example, insets of 44 left and 0 right give both the banner and the list a
            // margin of (44, 0, 0, 0).
            if (options.RemoveAds == false)
            {
                //Apply AdMobView margin, based upon the device's safe area margin
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
            }
            else
            {
                //Apply an empty margin, and remove the AdMobView container
                AdMobView.Margin = new Thickness(0);
                AdMobGrid.HeightRequest = 0;
                // Clearing the children detaches the ad view from the grid, and the zero height
                // request collapses the grid.
                AdMobGrid.Children.Clear();
            }

            //Apply the device's safe area margin to the collection view
            DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
        }
    }
}
