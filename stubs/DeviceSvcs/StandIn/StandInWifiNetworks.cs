// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Wi-Fi networks around the stand-in
// printers, which are those the Mac's Wi-Fi stand-in sees (CoreWlan/WifiNetworks.json in the program folder), each
// access point with its band and the password it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Jarvis.Definitions;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInWifiNetworks
    {
        public static readonly string NetworksFile = Path.Combine(AppContext.BaseDirectory, "CoreWlan", "WifiNetworks.json");

        private static readonly Lazy<List<StandInWifiNetworks>> InRange = new Lazy<List<StandInWifiNetworks>>(() =>
            File.Exists(NetworksFile) ? JsonConvert.DeserializeObject<List<StandInWifiNetworks>>(File.ReadAllText(NetworksFile)) : new List<StandInWifiNetworks>());

        public string Ssid { get; set; }

        public string Bssid { get; set; }

        public int Rssi { get; set; }

        public ulong Channel { get; set; }

        /// <summary>
        /// Band2GHz or Band5GHz.
        /// </summary>
        public string Band { get; set; }

        /// <summary>
        /// The CWSecurity member (None, Wep, Wpa2Personal, ...).
        /// </summary>
        public string Security { get; set; }

        public string Password { get; set; }

        public bool Ibss { get; set; }

        public bool Is5Ghz => Band == "Band5GHz";

        public static IReadOnlyList<StandInWifiNetworks> All => InRange.Value;

        /// <summary>
        /// Whether the network takes the key: any for an open network, else its password.
        /// </summary>
        public bool Accepts(string key)
        {
            return Security == "None" || key == Password;
        }

        /// <summary>
        /// The network as a Wi-Fi scan reports it.
        /// </summary>
        public IWifiNetworkInfo AsNetworkInfo()
        {
            var encryption = IXVEVO.Jarvis.SysUtils.WifiAdapter.GetMappedEncryptionType(Enum.Parse<CoreWlan.CWSecurity>(Security));
            var signal = Rssi >= -50 ? WifiSignalStrength.Excellent : Rssi >= -60 ? WifiSignalStrength.VeryGood : Rssi >= -70 ? WifiSignalStrength.Good
                : Rssi >= -80 ? WifiSignalStrength.Low : WifiSignalStrength.VeryLow;
            return new IXVEVO.Jarvis.SysUtils.WifiNetworkInfo(Ssid, Bssid, Ibss ? WifiCommunicationMode.AdHoc : WifiCommunicationMode.AccessPoint, Channel, signal,
                WifiCompatibility.NotSet, encryption)
            {
                DbmSignalStrength = Rssi,
                Is5GhzSupported = Is5Ghz
            };
        }

        /// <summary>
        /// The access points of the network named ssid.
        /// </summary>
        public static IEnumerable<StandInWifiNetworks> Named(string ssid)
        {
            return All.Where(n => n.Ssid == ssid);
        }
    }
}
