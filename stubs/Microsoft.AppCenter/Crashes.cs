// Stands in for App Center Crashes (a tracking service): tracked errors are written to the log.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static volatile bool _enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(_enabled);

        public static void TrackError(Exception exception)
        {
            if (!_enabled || exception == null) return;
            Trace.WriteLine("Crashes: " + exception.GetType().FullName + ": " + exception.Message);
        }
    }
}
