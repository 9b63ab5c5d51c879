using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The tabbed root of the tips and subscriptions tabs; it opens them when it first appears.</summary>
    public class InAppPurchasingTabsViewModel : TabbedRootViewModel
    {
        public InAppPurchasingTabsViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        protected override async Task OpenTabs()
        {
            await NavigationService.Navigate<InAppPurchasingTipViewModel>();
            await NavigationService.Navigate<InAppPurchasingSubscriptionViewModel>();
        }
    }
}
