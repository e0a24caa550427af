// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an IPP print job on a stand-in printer: its id,
// the document and the settings it was sent with, the pages of the document it prints, two seconds a page.
using System;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrintJob
    {
        /// <summary>
        /// The IPP job-id; 0 for a job the printer runs by itself.
        /// </summary>
        public int JobId { get; set; }

        public string Document { get; set; }

        /// <summary>
        /// The document's pages printed (of the page range sent, or all).
        /// </summary>
        public int Pages { get; set; } = 1;

        public int Copies { get; set; } = 1;

        public string Sides { get; set; }

        public string Media { get; set; }

        public string MediaSource { get; set; }

        public string MediaType { get; set; }

        public string ColorMode { get; set; }

        public int Quality { get; set; }

        public string PageRange { get; set; }

        /// <summary>
        /// The pages the printer prints for the job.
        /// </summary>
        public int Impressions => Pages * Copies;

        /// <summary>
        /// When the printer took the document.
        /// </summary>
        public DateTime Sent { get; set; }

        /// <summary>
        /// The printer has had the time to print the job's pages, two seconds a page.
        /// </summary>
        public bool Printed => DateTime.UtcNow - Sent >= TimeSpan.FromSeconds(2 * Impressions);
    }
}
