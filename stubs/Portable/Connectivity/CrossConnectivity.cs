// Stand-in for the Connectivity plugin (Connectivity.Plugin): the machine's network state stands for the phone's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Connectivity.Plugin.Abstractions;

namespace Connectivity.Plugin.Abstractions
{
    public enum ConnectionType
    {
        /// <summary>
        /// Only three of the plugin's connection types; it also has Desktop, Wimax and Bluetooth.
        /// </summary>
        Cellular,
        WiFi,
        Other
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    /// <summary>
    /// The plugin's interface also offers bandwidths and reachability checks, which this one lacks.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Connectivity.Plugin
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        class ConnectivityImplementation : IConnectivity
        {
            public ConnectivityImplementation()
            {
                NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
            }

            public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

            public IEnumerable<ConnectionType> ConnectionTypes => NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => ToConnectionType(n.NetworkInterfaceType)).Distinct().ToList();

            public event ConnectivityChangedEventHandler ConnectivityChanged;

            // A wired or wireless link is the phone's WiFi, a PPP or mobile-broadband link its cellular network.
            static ConnectionType ToConnectionType(NetworkInterfaceType type)
            {
                switch (type)
                {
                    // Wired links count as WiFi here, while the plugin on Android reports Ethernet
                    // as Desktop.
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.GigabitEthernet:
                    case NetworkInterfaceType.Wireless80211:
                        return ConnectionType.WiFi;
                    case NetworkInterfaceType.Ppp:
                    case NetworkInterfaceType.Wwanpp:
                    case NetworkInterfaceType.Wwanpp2:
                        return ConnectionType.Cellular;
                    default:
                        return ConnectionType.Other;
                }
            }
        }
    }
}
