// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a job a stand-in printer runs by itself: a page it prints, or the steps of a print-head alignment.
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrintJob
    {
        public string Uri { get; set; }

        /// <summary>
        /// What the job prints, as the printer's log names it.
        /// </summary>
        public string Page { get; set; }

        /// <summary>
        /// The alignment session the job belongs to, or null.
        /// </summary>
        public string SessionUri { get; set; }

        public FWJobState State { get; set; }
    }
}
