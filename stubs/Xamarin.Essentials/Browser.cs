// Stands in for Xamarin.Essentials' Browser and Launcher: links the app opens are handed to the host.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new ArgumentNullException(nameof(uri));
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            // Unlike the library, no browser opens: the absolute link only goes to the host's
            // Handed event.
            DeviceState.Hand("browser", uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            DeviceState.Hand("launcher", uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
