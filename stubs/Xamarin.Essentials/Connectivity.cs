// Stands in for Xamarin.Essentials' Connectivity: the device's network state, as the host sets it.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public enum ConnectionProfile { Cellular, WiFi }

    /// <summary>
    /// Empty here, unlike the library, whose arguments carry the new NetworkAccess and
    /// ConnectionProfiles.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceState.CurrentAccess;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => DeviceState.CurrentProfiles.ToArray();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void RaiseChanged() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs());
    }
}
