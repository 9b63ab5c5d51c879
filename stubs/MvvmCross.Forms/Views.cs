// Stand-in for MvvmCross.Forms' application and page base classes: each page carries its view
// model as binding context and reports appearing/disappearing to it.
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }
}

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage
    {
        IMvxViewModel ViewModel { get; set; }
    }

    internal static class MvxPageLifecycle
    {
        public static void Set(Page page, ref IMvxViewModel field, IMvxViewModel value)
        {
            field = value;
            page.BindingContext = value;
        }

        public static void Appearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewAppearing();
            viewModel?.ViewAppeared();
        }

        public static void Disappearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappearing();
        }
    }

    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set { MvxPageLifecycle.Set(this, ref _viewModel, value); OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet() { }

        protected override void OnAppearing() { base.OnAppearing(); MvxPageLifecycle.Appearing(ViewModel); }

        protected override void OnDisappearing() { base.OnDisappearing(); MvxPageLifecycle.Disappearing(ViewModel); }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxTabbedPage : TabbedPage, IMvxPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set => MvxPageLifecycle.Set(this, ref _viewModel, value);
        }

        protected override void OnAppearing() { base.OnAppearing(); MvxPageLifecycle.Appearing(ViewModel); }

        protected override void OnDisappearing() { base.OnDisappearing(); MvxPageLifecycle.Disappearing(ViewModel); }
    }

    public class MvxTabbedPage<TViewModel> : MvxTabbedPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxMasterDetailPage : MasterDetailPage, IMvxPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set => MvxPageLifecycle.Set(this, ref _viewModel, value);
        }

        protected override void OnAppearing() { base.OnAppearing(); MvxPageLifecycle.Appearing(ViewModel); }

        protected override void OnDisappearing() { base.OnDisappearing(); MvxPageLifecycle.Disappearing(ViewModel); }
    }

    public class MvxMasterDetailPage<TViewModel> : MvxMasterDetailPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
