/*
 * Keeps the sponsor tab's content grid clear of the device's side insets by recomputing the grid's
 * margin when the page appears, and whenever the device service reports new margins while the page
 * is shown.
 */
using System;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
	public partial class SponsorPurchasePage : MvxContentPage<SponsorPurchaseViewModel>
	{
		private readonly IDeviceInfoService _deviceInfo;

		public SponsorPurchasePage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Margin changes are handled only while the page is visible, and the immediate update
            // catches any changes made while it was hidden.
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing stops the service's event from holding a reference to this page.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            var margins = _deviceInfo.GetDeviceMargins();
            // The side insets are added to a fixed 10-unit gutter: Left 44 and Right 0 give
            // 54,15,10,15.
            ContentGrid.Margin = new Thickness(10 + margins.Left, 15, 10 + margins.Right, 15);
        }
    }
}
