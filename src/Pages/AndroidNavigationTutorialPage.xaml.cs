/*
 * The Android navigation tutorial page, bound to its view model and shown modally, with no
 * navigation page around it.
 */
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class AndroidNavigationTutorialPage : MvxContentPage<AndroidNavigationTutorialViewModel>
    {
        public AndroidNavigationTutorialPage()
        {
            // Builds the controls from the compiled XAML.
            InitializeComponent();
        }
    }
}
