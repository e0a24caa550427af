// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the state of a stand-in printer that the
// printer setup changes: its network ports, the Wi-Fi network it is on or given to join, Wi-Fi Direct and the business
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
        /// The Wi-Fi network the printer is on, or null.
        /// </summary>
        public string WifiSsid { get; set; }

        /// <summary>
        /// The Wi-Fi profile the printer was given to join.
        /// </summary>
        public WifiProfileSettings ActiveWifiProfile { get; set; }

        public EnableDisableEnum WifiDirect { get; set; }

        /// <summary>
        /// The business model (E2E, Flex) its cloud services tell, and the offer.
        /// </summary>
        public string BizModel { get; set; }

        public int BizModelOffer { get; set; }

        public bool HasWifi => WiFi != null || WifiSsid != null || Ports.Contains(ConnectivityPortType.PrimaryWifi);

        public bool HasEthernet => (Network != null && WifiSsid == null) || Ports.Contains(ConnectivityPortType.Ethernet);
    }
}
