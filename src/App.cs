using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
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
            ioc.LazyConstructAndRegisterSingleton<IMapEntryTypeDatabaseRepository, MapEntryTypeDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<IModeDatabaseRepository, ModeDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<IMapEntryDatabaseRepository, MapEntryDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<ISpeedrunCategoryDatabaseRepository, SpeedrunCategoryDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<ISpeedrunStepDatabaseRepository, SpeedrunStepDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<IEnemyDatabaseRepository, EnemyDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<ITipsAndTricksDatabaseRepository, TipsAndTricksDatabaseRepository>();
            ioc.LazyConstructAndRegisterSingleton<IMapDataService, MapDataService>();
            ioc.LazyConstructAndRegisterSingleton<ISaveDataService, SaveDataService>();

            RegisterAppStart<MasterDetailViewModel>();
        }
    }
}
