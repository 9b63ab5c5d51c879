using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The collectables' tabbed root: a tab for each kind with a page of its own, then all of them grouped; it opens them when it first appears.</summary>
    public class CollectableRootViewModel : MvxViewModel
    {
        internal static readonly string[] Kinds = { "anemoculus", "geoculus", "shrine", "dungeon" };

        private readonly IMvxNavigationService _navigationService;
        private bool _opened;

        public CollectableRootViewModel(IMvxNavigationService navigationService)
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
            foreach (var kind in Kinds) await _navigationService.Navigate<CollectableViewModel, string[]>(new[] { kind });
            await _navigationService.Navigate<CollectableGroupingViewModel, string[]>(Kinds);
        }
    }
}
