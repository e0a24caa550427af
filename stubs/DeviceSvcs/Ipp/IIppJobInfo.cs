// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an IPP print job as the program
// builds it and the printer answers it: its document and settings, the id and state the printer gives it.
using System.Threading;

namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public interface IIppJobInfo
    {
        /// <summary>
        /// The printer's id of the job; -1 while it has none.
        /// </summary>
        int jobID { get; set; }

        string jobUri { get; set; }

        /// <summary>
        /// The IPP job-state (3 pending ... 9 completed).
        /// </summary>
        int jobState { get; set; }

        string jobStateString { get; set; }

        /// <summary>
        /// The IPP status code of the last operation (a ResponseStatusCodes value).
        /// </summary>
        int StatusCode { get; set; }

        /// <summary>
        /// The document: a local file path, or the address the printer fetches it from.
        /// </summary>
        string DocumentUri { get; set; }

        string DocumentName { get; set; }

        string DocFormat { get; set; }

        string PrintJobRetrieval { get; set; }

        CancellationTokenSource cts { get; set; }

        int jobImpressions { get; set; }

        string releaseIntent { get; set; }

        int Copies { get; set; }

        string Media { get; set; }

        string MediaSource { get; set; }

        string MediaType { get; set; }

        string Sides { get; set; }

        string PrintColorMode { get; set; }

        int PrintQuality { get; set; }

        int OrientationRequested { get; set; }

        string PageRange { get; set; }

        bool IsBorderless { get; set; }
    }
}
