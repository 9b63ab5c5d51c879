using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Backend;
using Host;
using Microsoft.AspNetCore.Builder;
using MvvmCross;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GenshinCompanion.Tests
{
    /// <summary>
    /// The app booted on the phone stand-in as its head does, with a fresh data folder and the
    /// backend started on a free loopback port.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        private WebApplication _backend;

        public TestApp(Action<TestApp> beforeStart = null)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
            _backend = BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Task.Run(() => _backend.StartAsync()).GetAwaiter().GetResult();
            ServerAddress = _backend.Urls.First() + "/";
            Screen = new TextScreen(() => Phone.Current);
            Restart(beforeStart);
        }

        public string DataFolder { get; }
        public string ServerAddress { get; }
        public TextScreen Screen { get; }
        public Phone Phone => Phone.Current;

        public static T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>A cold start on the same install.</summary>
        public void Restart(Action<TestApp> beforeStart = null) => Phone.Boot(DataFolder, ServerAddress, () => beforeStart?.Invoke(this));

        /// <summary>Runs a text-screen command and answers the screen after it.</summary>
        public string Do(string command) => Screen.Execute(command);

        /// <summary>The number of the first screen line holding <paramref name="text"/>.</summary>
        public string NumberOf(string text)
        {
            var line = Screen.Render().Split('\n').FirstOrDefault(l => l.Contains(text)) ?? throw new InvalidOperationException("not on screen: " + text + "\n" + Screen.Render());
            return line.Trim().Split(' ')[0];
        }

        public string Get(string path)
        {
            using (var client = new HttpClient())
                return Task.Run(() => client.GetStringAsync(ServerAddress + path)).GetAwaiter().GetResult();
        }

        public void StopBackend()
        {
            if (_backend != null) Task.Run(() => _backend.StopAsync()).GetAwaiter().GetResult();
            _backend = null;
        }

        public void Dispose()
        {
            Phone?.Dispose();
            StopBackend();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
