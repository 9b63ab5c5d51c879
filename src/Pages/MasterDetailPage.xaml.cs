/*
 * Root detail page of the master-detail layout, kept out of navigation history, with the swipe
 * gesture turned off on iOS.
 */
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail,
            Position = MasterDetailPosition.Root,
            WrapInNavigationPage = false,
            NoHistory = true)]
    public partial class MasterDetailPage : MvxMasterDetailPage<MasterDetailViewModel>
    {
        public MasterDetailPage()
        {
            // The &= keeps the gesture only if it was already on and the platform isn't iOS.
            IsGestureEnabled &= Device.RuntimePlatform != Device.iOS;

            InitializeComponent();
        }
    }
}
