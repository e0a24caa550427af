// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the setup network and Bluetooth LE beacon of a stand-in printer in setup mode.
using System;
using IXVEVO.Jarvis.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInWifiSetup
    {
        public string Ssid { get; set; }

        public string Bssid { get; set; }

        /// <summary>
        /// AccessPoint while the printer offers its setup network.
        /// </summary>
        public DeviceSsidChecker.WirelessMode Mode { get; set; }

        public DeviceSsidChecker.AwcVersion AwcType { get; set; }

        public bool Is5GhzSupported { get; set; }

        /// <summary>
        /// The id of the printer's Bluetooth LE beacon; Guid.Empty for none.
        /// </summary>
        public Guid BluetoothId { get; set; }

        /// <summary>
        /// The name the beacon gives, or null.
        /// </summary>
        public string BeaconName { get; set; }

        /// <summary>
        /// The signal strength (dBm) of the setup network and the beacon.
        /// </summary>
        public int Rssi { get; set; }
    }
}
