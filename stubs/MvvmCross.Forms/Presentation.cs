// Stand-in for MvvmCross.Forms' presentation attributes and page presenter: finds the XPage for
// an XViewModel, creates it, sets its view model and shows it as its attribute says.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Presenters.Attributes
{
    public abstract class MvxBasePresentationAttribute : Attribute
    {
    }
}

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition { Root, Master, Detail }

    /// <summary>
    /// Only Tab is defined here; MvvmCross.Forms' TabbedPosition also has Root, for a tabbed page
    /// shown as the root.
    /// </summary>
    public enum TabbedPosition { Tab }

    public abstract class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public bool WrapInNavigationPage { get; set; }
        /// <summary>
        /// This presenter never reads NoHistory, unlike MvvmCross.Forms' presenter, which drops the
        /// earlier pages of the history when it is set.
        /// </summary>
        public bool NoHistory { get; set; }
        public bool Animated { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxTabbedPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab)
        {
            Position = position;
        }

        public TabbedPosition Position { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }
}

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsPagePresenter
    {
        private static Application App => Application.Current;

        public virtual async Task Show(IMvxViewModel viewModel)
        {
            var page = CreatePage(viewModel);
            // A page without an attribute is pushed onto the navigation page shown, as a content page.
            var attribute = page.GetType().GetCustomAttribute<MvxPagePresentationAttribute>(true)
                ?? new MvxContentPagePresentationAttribute { WrapInNavigationPage = true };
            var shown = attribute.WrapInNavigationPage ? new NavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource } : page;

            switch (attribute)
            {
                case MvxMasterDetailPagePresentationAttribute masterDetail when masterDetail.Position == MasterDetailPosition.Root:
                    App.MainPage = shown;
                    break;
                case MvxMasterDetailPagePresentationAttribute masterDetail:
                    // The app's root, whatever modal is shown over it.
                    var root = App.MainPage as FlyoutPage ?? throw new InvalidOperationException("No master-detail root is shown for " + page.GetType().Name);
                    if (masterDetail.Position == MasterDetailPosition.Master) root.Flyout = shown;
                    else root.Detail = shown;
                    root.IsPresented = false;
                    break;
                case MvxTabbedPagePresentationAttribute tabbed when tabbed.Position == TabbedPosition.Tab:
                    var tabs = FindRoot<TabbedPage>() ?? throw new InvalidOperationException("No tabbed page is shown for " + page.GetType().Name);
                    tabs.Children.Add(shown);
                    break;
                case MvxModalPresentationAttribute _:
                    await App.MainPage.Navigation.PushModalAsync(shown, attribute.Animated);
                    break;
                default:
                    if (CurrentNavigationPage() is NavigationPage navigationPage) await navigationPage.PushAsync(page, attribute.Animated);
                    else if (FindRoot<FlyoutPage>() is FlyoutPage rootDetail) { rootDetail.Detail = shown; rootDetail.IsPresented = false; }
                    else App.MainPage = shown;
                    break;
            }
        }

        /// <summary>Closes the page showing the view model: a modal, the top of a navigation stack or a tab.</summary>
        public virtual async Task<bool> Close(IMvxViewModel viewModel)
        {
            var navigation = App.MainPage.Navigation;
            var modal = navigation.ModalStack.LastOrDefault();
            if (modal != null && Shows(modal, viewModel))
            {
                await navigation.PopModalAsync();
            }
            else if (CurrentNavigationPage() is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1 && Shows(navigationPage.CurrentPage, viewModel))
            {
                await navigationPage.PopAsync();
            }
            else if (FindRoot<TabbedPage>() is TabbedPage tabs && tabs.Children.FirstOrDefault(c => Shows(c, viewModel)) is Page tab)
            {
                tabs.Children.Remove(tab);
            }
            else return false;
            return true;
        }

        protected virtual Page CreatePage(IMvxViewModel viewModel)
        {
            var viewModelType = viewModel.GetType();
            var pageName = (viewModelType.Name.EndsWith("ViewModel") ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "ViewModel".Length) : viewModelType.Name) + "Page";
            var pageType = new[] { viewModelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t) && typeof(IMvxPage).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("No page found for " + viewModelType.Name);
            var page = (Page)Activator.CreateInstance(pageType);
            ((IMvxPage)page).ViewModel = viewModel;
            return page;
        }

        private static bool Shows(Page page, IMvxViewModel viewModel)
            => (page is NavigationPage navigationPage ? navigationPage.RootPage : page) is IMvxPage mvxPage && mvxPage.ViewModel == viewModel;

        /// <summary>The innermost page of the given kind on the visible path: modal top, detail, navigation page.</summary>
        private static TPage FindRoot<TPage>() where TPage : Page
        {
            TPage found = null;
            Page page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page != null)
            {
                if (page is TPage match) found = match;
                page = page is FlyoutPage flyout ? flyout.Detail
                    : page is NavigationPage navigationPage ? navigationPage.CurrentPage
                    : null;
            }
            return found;
        }

        private static NavigationPage CurrentNavigationPage() => FindRoot<NavigationPage>();
    }
}
