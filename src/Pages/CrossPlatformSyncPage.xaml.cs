/*
 * Shows a modal sync page that switches between a portrait and a landscape layout by size and pads
 * its controls by the device's reported margins. The margins come from a device-info service and
 * are reapplied on construction, on each appearance, and whenever the service raises its
 * margins-changed event while the page is shown.
 */
using System;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxModalPresentationAttribute(WrapInNavigationPage = false)]
    public partial class CrossPlatformSyncPage : MvvmCross.Forms.Views.MvxContentPage<CrossPlatformSyncViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public CrossPlatformSyncPage()
        {
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            On<iOS>().SetModalPresentationStyle(Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet);

            InitializeComponent();

            // Must follow InitializeComponent, since the named panels and button it sets are only
            // created there.
            UpdateSafeAreaMargins();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing, so a hidden page is not updated and
            // the service's event does not keep holding the page.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A square size counts as portrait.
            if (width > height)
            {
                VerticalContent.IsVisible = false;
                HorizontalContent.IsVisible = true;
            }
            else
            {
                VerticalContent.IsVisible = true;
                HorizontalContent.IsVisible = false;
            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // On iOS the top inset is always dropped; on iOS tablets the other three are dropped
            // too. For example, on Android with Top 24 the portrait panel's top margin becomes 20
            // + 24 = 44.
            var marginTop = Device.RuntimePlatform == Device.iOS ? 0 : margins.Top;
            var marginBottom = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : margins.Bottom;
            var marginLeft = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : margins.Left;
            var marginRight = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : margins.Right;

            VerticalContentPanel.Margin = new Thickness(10 + marginLeft, 20 + marginTop, 10 + marginRight, 20 + marginBottom);
            // In landscape the image takes the left inset and the content panel the right one, so
            // each side is padded once.
            HorizontalImage.Margin = new Thickness(10 + marginLeft, 10 + marginTop, 10, 10 + marginBottom);
            HorizontalContentPanel.Margin = new Thickness(10, 10 + marginTop, 10 + marginRight, 10 + marginBottom);
            CloseButton.Margin = new Thickness(0, 10 + marginTop, 10 + marginRight, 0);
        }
    }
}
