// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the IP settings of one network port of a printer.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class IPSettings
    {
        public ConnectivityPortType ConnectivityPort { get; set; }

        /// <summary>
        /// Whether the printer is on the network over this port.
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
