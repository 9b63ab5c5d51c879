/*
 * Shows a modal share page that switches between a portrait and a landscape layout based on the
 * page's shape, and pads its panels to keep them clear of device safe areas. Margins are computed
 * once in the constructor and again each time the page appears. While the page is visible, a
 * margin-change event from IDeviceInfoService recomputes them. GetScreenCoordinates is a static
 * helper that adds up parent-relative positions up to the element whose parent is FormsApp.
 */
using GenshinCompanion.Core.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using VisualElement = Xamarin.Forms.VisualElement;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class ShareAppPage : MvvmCross.Forms.Views.MvxContentPage<ViewModels.ShareAppViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public ShareAppPage()
        {
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            // On iOS the modal is shown as a form sheet rather than full screen.
            On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);

            // Must run before UpdateSafeAreaMargins, which sets margins on elements declared in
            // XAML.
            InitializeComponent();

            UpdateSafeAreaMargins();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription is paired with the removal in OnDisappearing, so repeated
            // appearances never stack handlers.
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
            // A square page, where width equals height, falls to the vertical layout.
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
            // On iOS the top inset is always ignored, while the side and bottom insets are dropped
            // only on tablets. For example, on Android with a top inset of 24 and other insets of
            // 0, VerticalContentPanel gets (10, 44, 10, 20).
            var deviceMargins = _deviceInfo.GetDeviceMargins();

            // Devices notch safe areas
            var notchTopMargin = Device.RuntimePlatform == Device.iOS ? 0.0 : deviceMargins.Top;
            var notchBottomMargin = (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet) ? 0.0 : deviceMargins.Bottom;
            var notchLeftMargin = (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet) ? 0.0 : deviceMargins.Left;
            var notchRightMargin = (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet) ? 0.0 : deviceMargins.Right;

            VerticalContentPanel.Margin = new Thickness(10 + notchLeftMargin, 20 + notchTopMargin, 10 + notchRightMargin, 20 + notchBottomMargin);
            // In landscape the image sits on the left and the panel on the right, so each takes
            // only the side inset it touches.
            HorizontalImage.Margin = new Thickness(10 + notchLeftMargin, 10 + notchTopMargin, 10, 10 + notchBottomMargin);
            HorizontalContentPanel.Margin = new Thickness(10, 10 + notchTopMargin, 10 + notchRightMargin, 10 + notchBottomMargin);
            CloseButton.Margin = new Thickness(0, 10 + notchTopMargin, 10 + notchRightMargin, 0);
        }

        internal static (double x, double y) GetScreenCoordinates(VisualElement view)
        {
            var x = view.X;
            var y = view.Y;

            // X and Y are relative to the parent, so the ancestors' offsets are summed, stopping
            // before the FormsApp root, whose own position is not added.
            if (view.Parent.GetType() != typeof(FormsApp))
            {
                var parent = (VisualElement)view.Parent;
                while (parent != null)
                {
                    x += parent.X;
                    y += parent.Y;
                    if (parent.Parent.GetType() == typeof(FormsApp))
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = (VisualElement)parent.Parent;
                    }
                }
            }

            return (x, y);
        }
    }
}
