// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a claimed printer's paper sources, and the default one.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class InputBins
    {
        public List<InputBin> input_bin { get; set; }

        public InputBinDefault input_bin_default { get; set; }
    }
}
