// Stands in for Xamarin.Essentials' FileSystem: the app's data and cache folders, as the host sets them.
using System.IO;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = DeviceState.AppDataDirectory;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string CacheDirectory
        {
            get
            {
                var path = DeviceState.CacheDirectory;
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
