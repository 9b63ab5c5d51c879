/*
 * Sets up the app at start-up. Each service and repository interface is registered in the
 * MvvmCross container as a lazily built singleton. The stored privacy choices then switch
 * analytics and crash reporting on or off, and the master-detail view model is named as the first
 * screen. The registrations must come first, because reading the privacy settings resolves
 * IAppSettings from the container.
 */
using System;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core
{
    /// <summary>The app's start: registers its services and starts at the master-detail root.</summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Lazy registration builds each implementation only when it is first resolved, and the
            // container returns that same instance afterwards. Their constructors therefore run at
            // first use, in whatever order the app asks for them, not here.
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
            ioc.LazyConstructAndRegisterSingleton<IReportMessageService, ReportMessageService>();
            // Registered as an already built instance, so every resolve of TimeProvider returns
            // this one system clock.
            ioc.RegisterSingleton(TimeProvider.System);

            // The tracking service forgets its state on a restart, so the stored choices are applied at every start.
            var privacy = ioc.Resolve<IAppSettings>().DataPrivacySettings;
            // The returned tasks are discarded. Start-up does not wait for either switch to
            // finish, and a failure of either is not observed here.
            _ = Analytics.SetEnabledAsync(privacy.AllowAnalyticsTracking);
            _ = Crashes.SetEnabledAsync(privacy.AllowCrashesTracking);

            // Only names the first view model; MvvmCross navigates to it once initialisation has
            // finished.
            RegisterAppStart<MasterDetailViewModel>();
        }
    }
}
