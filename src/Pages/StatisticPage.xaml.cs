/*
 * Code-behind for a detail page, shown inside a navigation page, that keeps an ad banner and a
 * list clear of the device's safe-area margins. While the page is visible, two sources trigger
 * UpdateSafeAreaMargins: the device service's margins-changed event and messenger AppEvent
 * messages reporting ad removal. Both are attached in OnAppearing and detached in OnDisappearing.
 * UpdateSafeAreaMargins reads the RemoveAds setting on every call and picks one of two layouts.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.IoC;
using System;
using Xamarin.Essentials;

using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model;
using GenshinCompanion.Core.Model.Messages;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class StatisticPage : MvxContentPage<StatisticViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Non-null only between OnAppearing and OnDisappearing, so the unsubscribe step can tell
        /// whether there is anything to release.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        public StatisticPage()
        {
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            _messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The strong reference keeps the handler alive without another owner until
            // OnDisappearing unsubscribes it. The layout is redone only when the setting already
            // reads true.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.RemoveAds && MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
                {
                    UpdateSafeAreaMargins();
                }
            }, MvxReference.Strong);

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // The margins are applied once right away, because the event only reports later
            // changes.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaching here matches the attach in OnAppearing, so each appearance leaves exactly
            // one handler.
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
            var deviceMargins = _deviceInfo.GetDeviceMargins();
            if(!MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>().RemoveAds)
            {
                // While ads show, the banner takes the bottom margin, so the list drops any footer
                // left from the other layout.
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
                DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
                DataListView.Footer = null;
                DataListView.FooterTemplate = null;
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                // Once ads are removed, the banner row is collapsed and emptied for good.
                AdMobGrid.HeightRequest = 0;
                AdMobGrid.Children.Clear();

                DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
                // The footer needs a non-null value for its template to render. That template is a
                // transparent spacer as tall as the bottom margin, so the last rows can scroll
                // clear of it.
                DataListView.Footer = "Placeholder";
                DataListView.FooterTemplate = new DataTemplate(() =>
                {
                    return new Grid
                    {
                        HeightRequest = deviceMargins.Bottom,
                        BackgroundColor = Color.Transparent
                    };
                });
            }
        }
    }
}
