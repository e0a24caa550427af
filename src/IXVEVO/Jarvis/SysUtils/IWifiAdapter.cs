/*
 * Describes Wi-Fi access: listing visible networks, reading the connected SSID and profiles,
 * connecting and disconnecting. CurrentNetworkChangedEvent reports changes to the current network.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// This computer's Wi-Fi: the networks it sees and the one it is joined to.
    /// </summary>
    public interface IWifiAdapter
    {
        ILogHelper Logger { get; set; }

        event CurrentNetworkChangedHandler CurrentNetworkChangedEvent;

        bool IsDualNetwork { get; }

        string CurrentNetworkKey { get; }

        string CurrentNetworkType { get; }

        Task<List<IWifiNetworkInfo>> GetAvailableNetworksAsync(string ssid, bool okIfDifferent = false);

        /// <summary>
        /// The SSID is the return value, while the encryption type comes back through the callback.
        /// </summary>
        string GetWifiConnectedSSID(Action<WifiEncryptionType> setMappedEncryptionType);

        Task<List<INetworkInfo>> GetConnectedProfiles();

        Task<WifiConnectResult> ConnectAsync(string ssid, string key = null);

        Task<WifiConnectResult> ConnectAsync(IWifiNetworkInfo connectToProfile, bool force = false, string key = null);

        /// <summary>
        /// Names both the network to leave and one to join afterwards, with an optional key.
        /// </summary>
        Task<WifiConnectResult> DisconnectAsync(string disconnectFromSsid, string reConnectToSsid, string securityKey = null);

        /// <summary>
        /// Register and Unregister mark the span during which network changes are watched.
        /// </summary>
        void RegisterForNetworkChanges();

        void UnregisterForNetworkChanges();

        Task<List<INetworkInfo>> GetNetworkKeyAndType();
    }
}
