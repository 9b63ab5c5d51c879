using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The tabbed root of the kinds without a page in the collectables root: a tab for each, then all of them grouped; it opens them when it first appears.</summary>
    public class CollectableMoreTabViewModel : MvxViewModel
    {
        internal static readonly string[] Kinds = { "equipment", "heartcontainer", "other" };

        private readonly IMvxNavigationService _navigationService;
        private bool _opened;

        public CollectableMoreTabViewModel(IMvxNavigationService navigationService)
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
            foreach (var kind in Kinds) await _navigationService.Navigate<CollectableMoreViewModel, string[]>(new[] { kind });
            await _navigationService.Navigate<CollectableGroupingMoreViewModel, string[]>(Kinds);
        }
    }
}
