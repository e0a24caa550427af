// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a stand-in printer offers the vendor's Smart Security, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        public bool SmartSecuritySupported { get; set; }
    }
}
