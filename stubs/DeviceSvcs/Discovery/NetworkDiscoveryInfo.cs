// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what discovery learnt about a printer on the network.
namespace IXVEVO.Jarvis.Discovery
{
    public class NetworkDiscoveryInfo
    {
        public string IpAddress { get; set; }

        /// <summary>
        /// The hardware (MAC) address.
        /// </summary>
        public string Address { get; set; }

        public string DnsHostName { get; set; }

        /// <summary>
        /// The Bonjour service name.
        /// </summary>
        public string DnsServiceName { get; set; }

        public bool IsOnline { get; set; }
    }
}
