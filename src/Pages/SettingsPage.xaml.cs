using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    /// <summary>The settings; without a presentation attribute it is pushed onto the navigation page shown.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
