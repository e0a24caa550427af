// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the colour modes (IPP keywords) a claimed printer prints.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class ColorOptions
    {
        public List<string> color_supported { get; set; }
    }
}
