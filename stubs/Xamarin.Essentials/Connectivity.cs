// Stands in for Xamarin.Essentials' Connectivity: the device's network state, as the host sets it.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }

        public override string ToString() =>
            $"{nameof(NetworkAccess)}: {NetworkAccess}, {nameof(ConnectionProfiles)}: [{string.Join(", ", ConnectionProfiles)}]";
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceState.CurrentAccess;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => DeviceState.CurrentProfiles.ToArray();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void RaiseChanged(NetworkAccess access, ConnectionProfile[] profiles) =>
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles.ToArray()));
    }
}
