// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Wi-Fi setup network a printer in setup mode offers.
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Jarvis.Definitions;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.Discovery
{
    public class WiFiDiscoveryInfo
    {
        public string Ssid { get; set; }

        public DeviceSsidChecker.WirelessMode Mode { get; set; }

        public DeviceSsidChecker.AwcVersion AwcType { get; set; }

        public bool Is5GhzSupported { get; set; }

        /// <summary>
        /// The setup network as a Wi-Fi scan sees it; not kept when the device is saved.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWifiNetworkInfo Info { get; set; }
    }
}
