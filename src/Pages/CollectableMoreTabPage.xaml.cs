/*
 * The tabbed page of the further collectable tabs, bound to its view model and shown as the
 * master-detail layout's detail inside a navigation page.
 */
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    /// <summary>The tabbed root of the more collectable pages, built as SponsorRootPage.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectableMoreTabPage : MvxTabbedPage<CollectableMoreTabViewModel>
    {
        public CollectableMoreTabPage()
        {
            // On Android the tab bar goes to the bottom; the placement is set before
            // InitializeComponent builds the tabs.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            InitializeComponent();
        }
    }
}
