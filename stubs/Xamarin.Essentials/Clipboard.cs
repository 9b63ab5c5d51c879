// Stands in for Xamarin.Essentials' Clipboard: the device's clipboard; what the app copies is handed to the host.
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        private static readonly object Gate = new object();
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            lock (Gate) _text = text;
            DeviceState.Hand("clipboard", text ?? string.Empty);
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync()
        {
            lock (Gate) return Task.FromResult(_text);
        }
    }
}
