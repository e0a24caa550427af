// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a port's IPv4 address.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class IPv4AddressSettings
    {
        public string IPv4Address { get; set; }
    }
}
