using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The tabbed root of the tips and subscriptions tabs; it opens them when it first appears.</summary>
    public class InAppPurchasingTabsViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private bool _opened;

        public InAppPurchasingTabsViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            if (_opened) return;
            _opened = true;
            _ = OpenTabs();
        }

        private async Task OpenTabs()
        {
            await _navigationService.Navigate<InAppPurchasingTipViewModel>();
            await _navigationService.Navigate<InAppPurchasingSubscriptionViewModel>();
        }
    }
}
