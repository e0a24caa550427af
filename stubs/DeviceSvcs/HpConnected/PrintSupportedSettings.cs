// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the print settings a claimed printer supports.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class PrintSupportedSettings
    {
        public InputBins input_bins { get; set; }

        public ColorOptions color_options { get; set; }

        public int copies_supported { get; set; }

        public DocumentFormatSupported document_format_supported { get; set; }

        public PrintQualities print_qualities { get; set; }
    }
}
