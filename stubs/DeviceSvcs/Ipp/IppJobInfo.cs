// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an IPP print job of a stand-in
// printer.
using System.Threading;

namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public class IppJobInfo : IIppJobInfo
    {
        public int jobID { get; set; } = -1;

        public string jobUri { get; set; }

        public int jobState { get; set; }

        public string jobStateString { get; set; }

        public int StatusCode { get; set; }

        public string DocumentUri { get; set; }

        public string DocumentName { get; set; }

        public string DocFormat { get; set; }

        public string PrintJobRetrieval { get; set; }

        public CancellationTokenSource cts { get; set; }

        public int jobImpressions { get; set; }

        public string releaseIntent { get; set; }

        public int Copies { get; set; } = 1;

        public string Media { get; set; }

        public string MediaSource { get; set; }

        public string MediaType { get; set; }

        public string Sides { get; set; }

        public string PrintColorMode { get; set; }

        public int PrintQuality { get; set; }

        public int OrientationRequested { get; set; }

        public string PageRange { get; set; }

        public bool IsBorderless { get; set; }
    }
}
