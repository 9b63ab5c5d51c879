// Stands in for Xamarin.Essentials' AppInfo: the installed app's name, id and version, as the host sets them.
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string Name => DeviceState.AppName;

        public static string PackageName => DeviceState.PackageName;

        public static string VersionString => DeviceState.VersionString;

        public static string BuildString => DeviceState.BuildString;
    }
}
