/*
 * Opens a tabbed page's tabs only once. The first ViewAppearing sets a flag and then starts the
 * subclass's OpenTabs without awaiting it. Later appearances return early, so the tabs are not
 * opened a second time when the page shows again.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A tabbed root page's view model: it opens its tabs when it first appears.</summary>
    public abstract class TabbedRootViewModel : MvxViewModel
    {
        private bool _opened;

        protected TabbedRootViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            if (_opened) return;
            _opened = true;
            _ = OpenTabs();
        }

        protected abstract Task OpenTabs();
    }
}
