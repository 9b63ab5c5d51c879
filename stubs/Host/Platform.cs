// Stand-in for the phone's platform under Xamarin.Forms: the main-thread queue, platform
// services (reporting Android), device info, system resources and a ticker that finishes
// animations at once.
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The phone's main thread: work posted to it runs when the host pumps.</summary>
    public sealed class MainQueue : SynchronizationContext
    {
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public int ThreadId { get; set; } = Thread.CurrentThread.ManagedThreadId;

        public bool IsMainThread => Thread.CurrentThread.ManagedThreadId == ThreadId;

        public void Enqueue(Action action)
        {
            _queue.Enqueue(action);
            _signal.Set();
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        /// <summary>
        /// Off the main thread this throws, unlike the base SynchronizationContext, whose Send runs
        /// the callback at once on the calling thread.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread) d(state);
            else throw new InvalidOperationException("Send from another thread is not supported");
        }

        public bool TryRunOne()
        {
            if (!_queue.TryDequeue(out var action)) return false;
            action();
            return true;
        }

        public void Wait(int milliseconds) => _signal.WaitOne(milliseconds);
    }

    /// <summary>Counts the HTTP requests in flight, so the host knows when the app waits for the network.</summary>
    public sealed class HttpActivity : EventListener
    {
        private int _inFlight;

        public int InFlight => Volatile.Read(ref _inFlight);

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            if (eventSource.Name == "System.Net.Http") EnableEvents(eventSource, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (eventData.EventName == "RequestStart") Interlocked.Increment(ref _inFlight);
            else if (eventData.EventName == "RequestStop") Interlocked.Decrement(ref _inFlight);
        }
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly MainQueue _main;

        public PlatformServices(MainQueue main)
        {
            _main = main;
        }

        public bool IsInvokeRequired => !_main.IsMainThread;
        /// <summary>
        /// This stub always reports the dark theme, whatever the device is set to, while Forms on a
        /// phone reads the system's theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _main.Enqueue(action);
        public Ticker CreateTicker() => new InstantTicker(_main);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Every name gives Color.Default in this stub, where a platform would look the name up.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();
        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri);
        public void QuitApplication() => Environment.Exit(0);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Header: return 20;
                case NamedSize.Title: return 22;
                default: return 14;
            }
        }

        /// <summary>A rough size: a line of text per label, a fixed height for other views.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? string.Empty;
            var width = Math.Min(double.IsInfinity(widthConstraint) ? 400 : widthConstraint, Math.Max(40, text.Length * 7));
            return new SizeRequest(new Size(width, 40));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Enqueue(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }
    }

    /// <summary>The app's isolated storage (Forms keeps its downloaded images there): a folder in the phone's cache.</summary>
    internal sealed class FolderStore : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "isolated", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Runs every animation to its end on the next turn of the main queue.</summary>
    internal sealed class InstantTicker : Ticker
    {
        private readonly MainQueue _main;
        private bool _enabled;

        public InstantTicker(MainQueue main)
        {
            _main = main;
        }

        protected override void EnableTimer()
        {
            _enabled = true;
            _main.Enqueue(Tick);
        }

        protected override void DisableTimer() => _enabled = false;

        private void Tick()
        {
            if (!_enabled) return;
            SendFinish();
            if (_enabled) _main.Enqueue(Tick);
        }
    }

    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes: a 1080 by 2160 pixel screen at 411 by 823 scaled units, so ScalingFactor is
        /// 1080 / 411, about 2.63; a real device reports its own display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2160);
        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);
        public override double ScalingFactor => 1080 / Phone.ScreenWidth;
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, with none of the system text styles that Forms platforms supply.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
