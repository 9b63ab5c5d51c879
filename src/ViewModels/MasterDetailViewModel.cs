/*
 * Only on the first ViewAppearing, navigates to the menu and then, once that navigation completes,
 * to the page of the first menu entry; later appearances do nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The app's root: on its first appearance it shows the menu and the menu's first page.</summary>
    public class MasterDetailViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Set before navigating starts, so a second ViewAppearing while the async navigation is
        /// still running already returns early.
        /// </summary>
        private bool _shown;

        public MasterDetailViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            if (_shown) return;
            _shown = true;
            _ = ShowMenuAndFirstPage();
        }

        private async Task ShowMenuAndFirstPage()
        {
            await _navigationService.Navigate<MasterMenuViewModel>();
            var first = MasterMenuViewModel.Entries.FirstOrDefault();
            if (first != null) await _navigationService.Navigate(first.ViewModelType);
        }
    }
}
