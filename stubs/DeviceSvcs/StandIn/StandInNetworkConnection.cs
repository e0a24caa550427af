// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): how a stand-in printer sits on the network.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInNetworkConnection
    {
        public string IpAddress { get; set; }

        public string HostName { get; set; }

        public string MacAddress { get; set; }

        /// <summary>
        /// The Bonjour service name; a printer without one is not seen by Bonjour.
        /// </summary>
        public string BonjourName { get; set; }

        /// <summary>
        /// Whether the printer answers Web Services for Devices probes.
        /// </summary>
        public bool Wsd { get; set; }
    }
}
