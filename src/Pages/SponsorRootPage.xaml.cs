/*
 * Tabbed page bound to SponsorRootViewModel, which MvvmCross shows as the master-detail detail
 * pane, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using GenshinCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace GenshinCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorRootPage : MvxTabbedPage<SponsorRootViewModel>
    {
        public SponsorRootPage()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                // Android puts tabs at the top by default, so only there is the bar moved to the
                // bottom, and this happens before InitializeComponent builds the tabs.
                On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            }
            InitializeComponent();
        }
    }
}
