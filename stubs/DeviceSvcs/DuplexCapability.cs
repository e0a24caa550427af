// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer prints
// on both sides.
namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class DuplexCapability
    {
        public bool SupportsDuplex { get; set; }
    }
}
