// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one network port of a printer and its IPv4 settings.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class IPSettings
    {
        public ConnectivityPortType ConnectivityPort { get; set; }

        public bool IsConnected { get; set; }

        public IPv4Settings IPv4Settings { get; set; }
    }
}
