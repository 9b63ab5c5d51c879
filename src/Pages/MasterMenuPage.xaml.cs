/*
 * The app's menu page, bound to its view model and shown as the master (side) part of the
 * master-detail layout, not wrapped.
 */
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master, WrapInNavigationPage = false)]
    public partial class MasterMenuPage : MvxContentPage<MasterMenuViewModel>
    {
        public MasterMenuPage()
        {
            // Builds the controls from the compiled XAML.
            InitializeComponent();
        }
    }
}
