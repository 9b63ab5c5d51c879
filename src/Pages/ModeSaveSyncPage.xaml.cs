/*
 * Shows a modal page that switches between a portrait layout and a landscape layout by comparing
 * its allocated width and height. It pads its panels and close button by the device's safe-area
 * insets. Insets are computed at construction and again each time the page appears. While visible,
 * the page also listens for the device info service's margin-change event.
 */
using System;
using FFImageLoading.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxModalPresentation(WrapInNavigationPage = false)]
	public partial class ModeSaveSyncPage : MvxContentPage<ModeSaveSyncViewModel>
	{
		/// <summary>
		/// Resolved once from the MvvmCross container; supplies the current insets and the change
		/// event.
		/// </summary>
		readonly IDeviceInfoService _deviceInfo;

		public ModeSaveSyncPage()
		{
			_deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
			// On iOS the modal is shown as a form sheet.
			On<Xamarin.Forms.PlatformConfiguration.iOS>()
				.SetModalPresentationStyle(Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet);
			InitializeComponent();

			UpdateSafeAreaMargins();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Attached only while visible and detached in OnDisappearing, so the service holds no
			// handler for a hidden page.
			_deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
			// Margins may have changed while hidden, when no handler was attached.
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

			// Equal width and height counts as portrait.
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

		void OnDeviceMarginsChanged(object sender, EventArgs e)
		{
			UpdateSafeAreaMargins();
		}

		void UpdateSafeAreaMargins()
		{
			var deviceMargins = _deviceInfo.GetDeviceMargins();

			var safeAreaTop = Device.RuntimePlatform == "iOS"
				? 0 // Header overlaps safe area
				: deviceMargins.Top;

			// Side and bottom insets are dropped only on iOS tablets, while the top inset is
			// zeroed on every iOS idiom.
			var safeAreaBottom = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet
				? 0 // Safe area of the device is above the bottom line, nothing to keep away from
				: deviceMargins.Bottom;

			var safeAreaLeft = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet
				? 0
				: deviceMargins.Left;

			var safeAreaRight = Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet
				? 0
				: deviceMargins.Right;

			/* Vertical */
			VerticalContentPanel.Margin = new Thickness(10 + safeAreaLeft, 20 + safeAreaTop, 10 + safeAreaRight, 20 + safeAreaBottom);

			/* Horizontal */
			HorizontalImage.Margin = new Thickness(10 + safeAreaLeft, 10 + safeAreaTop, 10, 10 + safeAreaBottom);
			// The image takes the left inset and the panel the right one, e.g. a right inset of 44
			// gives the panel a right margin of 54.
			HorizontalContentPanel.Margin = new Thickness(10, 10 + safeAreaTop, 10 + safeAreaRight, 10 + safeAreaBottom);

			/* Close button */
			CloseButton.Margin = new Thickness(0, 10 + safeAreaTop, 10 + safeAreaRight, 0);
		}
	}
}
