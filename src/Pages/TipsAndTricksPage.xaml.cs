/*
 * The tips and tricks page, bound to its view model and shown as the master-detail layout's
 * detail, wrapped in a navigation page.
 */
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipsAndTricksPage : MvxContentPage<TipsAndTricksViewModel>
    {
        public TipsAndTricksPage()
        {
            // Builds the controls from the compiled XAML.
            InitializeComponent();
        }
    }
}
