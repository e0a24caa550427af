// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the contents of Printers.json, the stand-in printers.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInPrinterFile
    {
        public string Description { get; set; }

        public List<StandInPrinter> Printers { get; set; }
    }
}
