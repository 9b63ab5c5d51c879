// Stands in for App Center Analytics (a tracking service): tracked events are written to the log.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Enabled state is memory-only and starts true each run; App Center persists it across
    /// launches.
    /// </summary>
    public static class Analytics
    {
        private static volatile bool _enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(_enabled);

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!_enabled) return;
            var details = properties == null || properties.Count == 0
                ? string.Empty
                : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Trace.WriteLine("Analytics: " + name + details);
        }
    }
}
