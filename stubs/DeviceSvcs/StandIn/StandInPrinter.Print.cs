// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a stand-in printer
// can print, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// Whether it prints on both sides of the paper.
        /// </summary>
        public bool DuplexSupported { get; set; }
    }
}
