/*
 * Keeps the page's content grid inset by the device's side safe-area margins plus fixed padding.
 * The margin service is resolved once at construction, listened to only while the page is visible,
 * and the inset is recomputed on each appearance and each margin change.
 */
using System;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvvmCross.Forms.Presenters.Attributes.MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasingTipPage : MvxContentPage<InAppPurchasingTipViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public InAppPurchasingTipPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;

            // Applies the current margins right away, since changes made while the page was hidden
            // were not observed.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the subscription in OnAppearing, so repeated appear/disappear cycles
            // never stack handlers.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // Only the left and right device margins are used; top and bottom stay at 15. For
            // example, left 44 and right 0 give Thickness(54, 15, 10, 15).
            ContentGrid.Margin = new Thickness(10 + margins.Left, 15, 10 + margins.Right, 15);
        }
    }
}
