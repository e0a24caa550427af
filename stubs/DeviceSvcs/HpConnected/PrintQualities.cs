// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the print qualities (IPP keywords) a claimed printer prints.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class PrintQualities
    {
        public List<string> print_quality { get; set; }
    }
}
