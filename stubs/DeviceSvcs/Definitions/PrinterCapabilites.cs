// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a printer can print, as IPP
// names it: paper sizes, types and sources, colour modes, qualities, document formats, copies, resolution. The
// program keeps it as XML.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class PrinterCapabilites
    {
        public List<string> MediaSizesSupported { get; set; }

        public List<string> MediaTypesSupported { get; set; }

        public List<string> MediaSourcesSupported { get; set; }

        public List<string> ColorModesSupported { get; set; }

        public List<string> PrintQualitiesSupported { get; set; }

        public List<string> DocFormatSupported { get; set; }

        /// <summary>
        /// The most copies of one job.
        /// </summary>
        public int CopiesSupported { get; set; }

        /// <summary>
        /// The default print quality (IPP print-quality: 3 draft, 4 normal, 5 high).
        /// </summary>
        public int PrintQuality { get; set; }

        /// <summary>
        /// Dots per inch.
        /// </summary>
        public int DefaultResolution { get; set; }
    }
}
