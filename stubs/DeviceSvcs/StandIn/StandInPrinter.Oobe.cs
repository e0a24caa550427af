// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the state of a stand-in printer that the
// printer setup changes: its network ports, the Wi-Fi network it is on or given to join (its network connection's), Wi-Fi
// Direct (the connection's port) and the business
// model its cloud services tell.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// The network ports the printer has beside those its connections show (a printer on the
        /// network has Ethernet, one in setup mode Wi-Fi).
        /// </summary>
        public List<ConnectivityPortType> Ports { get; set; } = new List<ConnectivityPortType>();

        /// <summary>
        /// The Wi-Fi network the printer is on, or null: its network connection's.
        /// </summary>
        public string WifiSsid
        {
            get { return Network?.Ssid; }
            set
            {
                if (Network != null)
                {
                    Network.Ssid = value;
                }
            }
        }

        /// <summary>
        /// The Wi-Fi profile the printer was given to join.
        /// </summary>
        public WifiProfileSettings ActiveWifiProfile { get; set; }

        /// <summary>
        /// Whether the printer's Wi-Fi Direct port is on; a printer off the network has none.
        /// </summary>
        public EnableDisableEnum WifiDirect
        {
            get { return Network != null && Network.Ports.TryGetValue(ConnectivityPortType.WifiDirectMode2, out var on) && on ? EnableDisableEnum.Enabled : EnableDisableEnum.Disabled; }
            set
            {
                if (Network != null)
                {
                    Network.Ports[ConnectivityPortType.WifiDirectMode2] = value == EnableDisableEnum.Enabled;
                }
            }
        }

        /// <summary>
        /// The business model (E2E, Flex) its cloud services tell, and the offer.
        /// </summary>
        public string BizModel { get; set; }

        public int BizModelOffer { get; set; }

        public bool HasWifi => WiFi != null || WifiSsid != null || Ports.Contains(ConnectivityPortType.PrimaryWifi);

        public bool HasEthernet => (Network != null && WifiSsid == null) || Ports.Contains(ConnectivityPortType.Ethernet);
    }
}
