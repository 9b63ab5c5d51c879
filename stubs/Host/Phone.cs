// Stand-in for the phone: boots the app as its head project would (setup, app start, Forms
// start), runs the main thread, shows pages as a renderer would (appearing, disappearing,
// layout) and keeps the alerts the app opens.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GenshinCompanion.Core;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using MvvmCross;
using MvvmCross.Forms.Core;
using MvvmCross.IoC;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class Phone : IDisposable
    {
        public const double ScreenWidth = 411;
        public const double ScreenHeight = 823;

        private static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private static MainQueue _main;
        private static HttpActivity _http;
        // MessagingCenter holds its subscribers weakly: a collected subscriber would stop the alerts.
        private static readonly object AlertSubscriber = new object();

        private readonly List<Page> _shown = new List<Page>();
        private SQLiteService _sqlite;

        private Phone(string dataFolder)
        {
            EnsurePlatform();
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            DeviceState.AppDataDirectory = DataFolder;
            DeviceState.CacheDirectory = Path.Combine(DataFolder, "cache");
            _main.ThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_main);
            Current = this;
        }

        /// <summary>The phone the app runs on now.</summary>
        public static Phone Current { get; private set; }

        public string DataFolder { get; }
        public DeviceInfoService DeviceInfo { get; } = new DeviceInfoService();
        public FormsApp App { get; private set; }

        /// <summary>The alerts, action sheets and prompts open now, oldest first.</summary>
        public List<object> Alerts { get; } = new List<object>();

        /// <summary>
        /// A cold start of the app with its data in <paramref name="dataFolder"/>; a given server
        /// address is stored in the settings before the app starts, then <paramref name="beforeStart"/> runs.
        /// </summary>
        public static Phone Boot(string dataFolder, string serverAddress = null, Action beforeStart = null)
        {
            Current?.Dispose();
            var phone = new Phone(dataFolder);
            var setup = new HostSetup(phone);
            setup.Initialize();
            phone.App = setup.FormsApplication;
            if (serverAddress != null) Mvx.IoCProvider.Resolve<IAppSettings>().ServerAddress = serverAddress;
            beforeStart?.Invoke();
            _ = setup.StartApp();
            phone.Pump();
            phone.App.SendStart();
            phone.Pump();
            return phone;
        }

        public void Sleep()
        {
            App.SendSleep();
            Pump();
        }

        public void Resume()
        {
            App.SendResume();
            Pump();
        }

        /// <summary>
        /// Runs the main thread's work until the app is idle (nothing queued, no continuation pending, no request in
        /// flight) or, with <paramref name="until"/>, until that holds.
        /// </summary>
        public void Pump(Func<bool> until = null, int timeoutMilliseconds = 20000)
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (true)
            {
                if (_main.TryRunOne() || ShowPages())
                {
                    quiet.Restart();
                    continue;
                }
                if (until != null ? until() : _http.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0 && quiet.ElapsedMilliseconds >= 40) return;
                if (total.ElapsedMilliseconds > timeoutMilliseconds)
                {
                    if (until != null) throw new TimeoutException("The app did not reach the awaited state");
                    return;
                }
                _main.Wait(5);
            }
        }

        /// <summary>The pages on screen now, outermost first: the top modal or the main page, then inwards.</summary>
        public List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var main = App?.MainPage;
            if (main == null) return pages;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page != null)
            {
                pages.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented && flyout.Flyout != null) pages.Add(flyout.Flyout);
                    page = flyout.Detail;
                }
                else page = (page as NavigationPage)?.CurrentPage ?? (page as TabbedPage)?.CurrentPage;
            }
            return pages;
        }

        public void Dispose()
        {
            _sqlite?.Dispose();
            if (Current == this) Current = null;
        }

        /// <summary>Does what a renderer does for the pages that came into or left the screen; true when something changed.</summary>
        private bool ShowPages()
        {
            var visible = VisiblePages();
            var gone = _shown.Where(p => !visible.Contains(p)).Reverse().ToList();
            var added = visible.Where(p => !_shown.Contains(p)).ToList();
            // A master-detail page can be laid out only once it has both its parts.
            var enable = visible.Where(p => !(bool)IsPlatformEnabled.GetValue(p) && (!(p is FlyoutPage f) || f.Flyout != null && f.Detail != null)).ToList();
            // A renderer exists for each view of a page shown; only then do layouts place their children.
            var views = visible.OfType<ContentPage>().SelectMany(p => Views(p.Content)).Where(v => !(bool)IsPlatformEnabled.GetValue(v)).ToList();
            if (gone.Count == 0 && added.Count == 0 && enable.Count == 0 && views.Count == 0) return false;
            _shown.Clear();
            _shown.AddRange(visible);
            foreach (var page in gone) page.SendDisappearing();
            foreach (var view in views) IsPlatformEnabled.SetValue(view, true);
            foreach (var page in enable)
            {
                IsPlatformEnabled.SetValue(page, true);
                page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            }
            foreach (var page in added) page.SendAppearing();
            return true;
        }

        private static IEnumerable<VisualElement> Views(Element element)
        {
            if (!(element is VisualElement view)) return Enumerable.Empty<VisualElement>();
            return new[] { view }.Concat(((IElementController)view).LogicalChildren.SelectMany(Views));
        }

        private static void EnsurePlatform()
        {
            if (_main != null) return;
            _main = new MainQueue();
            _http = new HttpActivity();
            Device.PlatformServices = new PlatformServices(_main);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DeviceState.MainThreadDispatcher = _main.Enqueue;
            DeviceState.IsMainThread = () => _main.IsMainThread;

            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, alert) => Current?.Alerts.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(AlertSubscriber, Page.ActionSheetSignalName, (page, sheet) => Current?.Alerts.Add(sheet));
            MessagingCenter.Subscribe<Page, PromptArguments>(AlertSubscriber, Page.PromptSignalName, (page, prompt) => Current?.Alerts.Add(prompt));
        }

        /// <summary>The head project's setup: the app's own setup plus the head's services.</summary>
        private sealed class HostSetup : MvxFormsSetup<App, FormsApp>
        {
            private readonly Phone _phone;

            public HostSetup(Phone phone)
            {
                _phone = phone;
            }

            protected override void InitializePlatformServices(IMvxIoCProvider ioc)
            {
                ioc.RegisterSingleton<IDeviceInfoService>(_phone.DeviceInfo);
                var core = new CoreService();
                ioc.RegisterSingleton<ICoreService>(core);
                DependencyService.RegisterSingleton<ICoreService>(core);
                _phone._sqlite = new SQLiteService();
                ioc.RegisterSingleton<ISQLiteService>(_phone._sqlite);
                DependencyService.RegisterSingleton<ISQLiteService>(_phone._sqlite);
            }
        }
    }
}
