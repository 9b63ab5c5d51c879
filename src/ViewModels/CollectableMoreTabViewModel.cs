using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The tabbed root of the kinds without a page in the collectables root: a tab for each, then all of them grouped; it opens them when it first appears.</summary>
    public class CollectableMoreTabViewModel : TabbedRootViewModel
    {
        internal static readonly string[] Kinds = { "equipment", "heartcontainer", "other" };

        public CollectableMoreTabViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        protected override async Task OpenTabs()
        {
            foreach (var kind in Kinds) await NavigationService.Navigate<CollectableMoreViewModel, string[]>(new[] { kind });
            await NavigationService.Navigate<CollectableGroupingMoreViewModel, string[]>(Kinds);
        }
    }
}
