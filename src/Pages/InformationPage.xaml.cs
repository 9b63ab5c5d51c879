/*
 * Keeps the content panel clear of the device's safe-area insets while the page is visible. The
 * margin service comes from the MvvmCross container at construction, the page subscribes to margin
 * changes on appearing and applies them at once, and it unsubscribes on disappearing.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class InformationPage : MvxContentPage<InformationViewModel>
    {
        private readonly IDeviceInfoService _deviceInfo;

        public InformationPage()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoService>();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
            UpdateSafeAreaMargins();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing stops the service from holding this page and updating it while hidden.
            _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
        }

        private void OnDeviceMarginsChanged(object sender, System.EventArgs e)
        {
            UpdateSafeAreaMargins();
        }

        private void UpdateSafeAreaMargins()
        {
            Thickness uiMargin = _deviceInfo.GetDeviceMargins();
            // Adds a fixed 50 to the top and bottom, plus the side and bottom insets; for example,
            // insets of 0, 0 and 34 give (0, 50, 0, 84).
            ContentPanel.Margin = new Thickness(uiMargin.Left, 50, uiMargin.Right, 50 + uiMargin.Bottom);
        }
    }
}
