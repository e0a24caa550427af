// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a port's IPv4 settings.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class IPv4Settings
    {
        public IPv4AddressSettings IPv4Address { get; set; }
    }
}
