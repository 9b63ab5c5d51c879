using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The libraries and programs the app is made with; a row opens its address.</summary>
    public class UsedSoftwareViewModel : MvxViewModel
    {
        public IMvxAsyncCommand OpenUrlCommand { get; } = new MvxAsyncCommand<string>(url => Browser.OpenAsync(url));
    }
}
