using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The collectables' tabbed root: a tab for each kind with a page of its own, then all of them grouped; it opens them when it first appears.</summary>
    public class CollectableRootViewModel : TabbedRootViewModel
    {
        internal static readonly string[] Kinds = { "anemoculus", "geoculus", "shrine", "dungeon" };

        public CollectableRootViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        protected override async Task OpenTabs()
        {
            foreach (var kind in Kinds) await NavigationService.Navigate<CollectableViewModel, string[]>(new[] { kind });
            await NavigationService.Navigate<CollectableGroupingViewModel, string[]>(Kinds);
        }
    }
}
