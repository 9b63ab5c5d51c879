// Stand-in for MvvmCross's navigation service and the Forms setup the head project runs.
using System;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(Type viewModelType);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Builds the view model through the IoC, prepares it, starts its initialization and has the
    /// presenter show its page on the main thread.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly MvxFormsPagePresenter _presenter;

        public MvxNavigationService(MvxFormsPagePresenter presenter)
        {
            _presenter = presenter;
        }

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel => Navigate(typeof(TViewModel));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter>
            => Show(vm => ((IMvxViewModel<TParameter>)vm).Prepare(parameter), typeof(TViewModel));

        public Task<bool> Navigate(Type viewModelType) => Show(null, viewModelType);

        public Task<bool> Close(IMvxViewModel viewModel)
            => Device.InvokeOnMainThreadAsync(() => _presenter.Close(viewModel));

        private Task<bool> Show(Action<IMvxViewModel> prepare, Type viewModelType)
            => Device.InvokeOnMainThreadAsync(async () =>
            {
                var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
                viewModel.Prepare();
                prepare?.Invoke(viewModel);
                var initialization = viewModel.Initialize();
                await _presenter.Show(viewModel);
                await initialization;
                return true;
            });
    }
}

namespace MvvmCross.Forms.Core
{
    /// <summary>
    /// What the head project runs: creates the IoC with messenger and navigation, lets the
    /// platform register its services, runs the app's Initialize and creates the Forms app.
    /// </summary>
    public class MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Application, new()
    {
        public TFormsApplication FormsApplication { get; private set; }

        public virtual void Initialize()
        {
            var ioc = new MvxIoCProvider();
            Mvx.IoCProvider = ioc;
            ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(new MvxFormsPagePresenter()));
            InitializePlatformServices(ioc);

            var app = new TApplication();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            FormsApplication = new TFormsApplication();
        }

        protected virtual void InitializePlatformServices(IMvxIoCProvider ioc) { }

        /// <summary>Shows the app's start view model.</summary>
        public Task StartApp() => Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
    }
}
