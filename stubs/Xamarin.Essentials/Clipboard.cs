// Stands in for Xamarin.Essentials' Clipboard: what the app copies is handed to the host.
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            DeviceState.Hand("clipboard", text ?? string.Empty);
            return Task.CompletedTask;
        }
    }
}
