// Stands in for Xamarin.Essentials' AppInfo: the installed app's id and version, as the host sets them.
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => DeviceState.PackageName;

        public static string VersionString => DeviceState.VersionString;
    }
}
