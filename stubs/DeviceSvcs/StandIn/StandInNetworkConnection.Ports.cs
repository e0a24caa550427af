// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's network ports and the Wi-Fi network it joined.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInNetworkConnection
    {
        /// <summary>
        /// Each port the printer has, and whether it is connected.
        /// </summary>
        public Dictionary<ConnectivityPortType, bool> Ports { get; set; } = new Dictionary<ConnectivityPortType, bool>();

        /// <summary>
        /// The Wi-Fi network the printer is joined to, or null.
        /// </summary>
        public string Ssid { get; set; }
    }
}
