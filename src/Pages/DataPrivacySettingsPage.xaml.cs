/*
 * Keeps the modal settings page's content clear of the device's safe-area insets. Margins are
 * applied when the page appears and again whenever the device info service reports a change, and
 * the page listens only while it is visible.
 */
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvxModalPresentation(WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataPrivacySettingsPage : MvxContentPage<DataPrivacySettingsViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public DataPrivacySettingsPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing before the first update means a change reported after this point is
            // still applied.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this the service's event would keep a reference to the hidden page and keep
            // updating its layout.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // Only the top inset goes on the scroll view; the side and bottom insets go on the
            // inner stack.
            ScrollView.Margin = new Thickness(0, margins.Top, 0, 0);

            // A left inset of 44 gives a left margin of 54, and the top stays at 5.
            ContentStack.Margin = new Thickness(
                10 + margins.Left,
                5,
                10 + margins.Right,
                margins.Bottom);

            // Each margin update also jumps the scroll position back to the top, without
            // animation.
            ScrollView.ScrollToAsync(0, 0, false);
        }
    }
}
