using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core
{
    /// <summary>The app's start: registers its services and starts at the master-detail root.</summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            ioc.LazyConstructAndRegisterSingleton<IAppSettings, AppSettings>();
            ioc.LazyConstructAndRegisterSingleton<IThemeService, ThemeService>();
            ioc.LazyConstructAndRegisterSingleton<IHttpClientService, HttpClientService>();
            ioc.LazyConstructAndRegisterSingleton<IInAppPurchaseService, InAppPurchaseService>();
            ioc.LazyConstructAndRegisterSingleton<IInAppBillingVerifyPurchaseEx, InAppBillingVerifyPurchase>();

            RegisterAppStart<MasterDetailViewModel>();
        }
    }
}
