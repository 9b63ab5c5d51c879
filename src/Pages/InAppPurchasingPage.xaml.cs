/*
 * Pads the purchasing page's ContentGrid so it clears the device's safe-area insets. The page
 * resolves a device-info service when built, listens for margin changes only while it is on
 * screen, and recomputes the grid margin both on appearing and on each change.
 */
using DLToolkit.Forms.Controls;
using MvvmCross;
using FFImageLoading;
using FFImageLoading.Forms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.Services;
using MvvmCross.Forms.Presenters.Attributes;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages\\InAppPurchasingPage.xaml")]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class InAppPurchasingPage : MvvmCross.Forms.Views.MvxContentPage<InAppPurchasingViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public InAppPurchasingPage()
        {
            // Resolved before InitializeComponent, so the service must already be registered with
            // the MvvmCross IoC container when the page is created.
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Pairing this with the unsubscribe in OnDisappearing stops the service's event from
            // holding a reference to a hidden page.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            // Applied at once because the margins may have changed while the page was hidden.
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // The top inset is ignored and top stays at 15. For example, Left 0, Right 0 and
            // Bottom 34 give Thickness(10, 15, 10, 49).
            ContentGrid.Margin = new Thickness(10 + margins.Left, 15, 10 + margins.Right, 15 + margins.Bottom);
        }
    }
}
