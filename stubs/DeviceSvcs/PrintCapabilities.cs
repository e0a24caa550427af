// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a printer can
// print.
namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class PrintCapabilities
    {
        public CopiesCapability Copies { get; set; }

        public bool SupportsColor { get; set; }

        public DuplexCapability Duplex { get; set; }
    }
}
