// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's print-quality tools: the pages it
// prints by itself and the alignment of its print heads (by itself, through a page the user scans, or by patterns the user picks). The
// printer does its work between two looks at a job: a job reported running has finished when it is next asked about.
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// The rows of the manual alignment page, each with this many patterns.
        /// </summary>
        private const string ManualRows = "ABC";
        private const int ManualPatternsPerRow = 5;

        /// <summary>
        /// The job of the alignment session under way, or null.
        /// </summary>
        private StandInPrintJob _alignment;

        public PenAlignmentMode PenAlignmentMode { get; set; }

        /// <summary>
        /// The pages the printer prints by itself.
        /// </summary>
        public List<InternalPrintPageType> InternalPrintPages { get; set; } = new List<InternalPrintPageType>();

        [JsonIgnore]
        public PenCalibrationState CalibrationState { get; set; } = PenCalibrationState.IDLE;

        /// <summary>
        /// The jobs the printer ran by itself, oldest first.
        /// </summary>
        [JsonIgnore]
        public List<StandInPrintJob> Jobs { get; } = new List<StandInPrintJob>();

        /// <summary>
        /// Starts printing the page; null when the printer has no such page.
        /// </summary>
        public StandInPrintJob Print(InternalPrintPageType page)
        {
            return InternalPrintPages.Contains(page) ? Start(page.ToString()) : null;
        }

        /// <summary>
        /// The job as it stands now, null for a job the printer does not have; then the printer gets on
        /// with it (a document sent over IPP once its pages have had the time to print).
        /// </summary>
        public StandInPrintJob Report(string jobUri)
        {
            var job = Jobs.FirstOrDefault(j => j.Uri == jobUri);
            var seen = StandInCopy.Of(job);
            if (job?.State == FWJobState.PROCESSING && (job.JobId == 0 || job.Printed))
            {
                Finish(job);
            }
            return seen;
        }

        /// <summary>
        /// Cancels the job; a job of the alignment under way ends that alignment. False when there was no
        /// running job to cancel.
        /// </summary>
        public bool Cancel(string jobUri)
        {
            var job = Jobs.FirstOrDefault(j => j.Uri == jobUri);
            var running = job?.State == FWJobState.PROCESSING;
            if (running)
            {
                job.State = FWJobState.Canceled;
                Log("cancelled " + job.Page);
            }
            if (job != null && job == _alignment)
            {
                EndAlignment(PenCalibrationState.IDLE);
            }
            return running;
        }

        /// <summary>
        /// Moves the print-head alignment to the state, in the session given or a new one: CLEAN starts an
        /// automatic alignment or prints the manual page, PenInProgress prints the page of a semi-automatic
        /// one, ScanInProgress scans that page, IDLE ends the session. Gives the session's job; null when
        /// the printer cannot, or when the state only ends the session.
        /// </summary>
        public StandInPrintJob Align(PenCalibrationState state, string sessionUri)
        {
            var inSession = _alignment != null && !string.IsNullOrEmpty(sessionUri) && sessionUri == _alignment.SessionUri;
            var free = _alignment?.State != FWJobState.PROCESSING;
            switch (state)
            {
                case PenCalibrationState.CLEAN when free && PenAlignmentMode == PenAlignmentMode.Auto:
                    return BeginAlignment("alignment page", PenCalibrationState.CLEAN);
                case PenCalibrationState.CLEAN when free && PenAlignmentMode == PenAlignmentMode.Manual:
                    return BeginAlignment("manual alignment page", PenCalibrationState.PRINTING_PEN_ALIGNMENT_PAGE);
                case PenCalibrationState.PenInProgress when free && PenAlignmentMode == PenAlignmentMode.SemiAuto:
                    return inSession ? ResumeAlignment(state) : BeginAlignment("alignment page", state);
                case PenCalibrationState.ScanInProgress when inSession && CalibrationState == PenCalibrationState.ScanReady:
                    return ResumeAlignment(state);
                case PenCalibrationState.IDLE when inSession:
                    EndAlignment(state);
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The rows of the manual alignment page the session printed; null before it is printed.
        /// </summary>
        public List<RowPatterns> ManualPatterns(string sessionUri)
        {
            if (_alignment == null || sessionUri != _alignment.SessionUri || CalibrationState != PenCalibrationState.PRINTHEAD_ALIGNMENT_MANUAL)
            {
                return null;
            }
            return ManualRows.Select(row => new RowPatterns
            {
                PatternId = new PatternIdentifier { EnglishString = row.ToString() },
                ChoicesList = Enumerable.Range(1, ManualPatternsPerRow)
                    .Select(n => new PatternChoice { Identifier = new PatternIdentifier { EnglishString = $"{row}{n}" } })
                    .ToList()
            }).ToList();
        }

        /// <summary>
        /// Aligns the print heads by the pattern picked in each row of the session's page and ends the
        /// session; false when a row has no pattern of its own picked.
        /// </summary>
        public bool AlignManually(string sessionUri, List<RowPatterns> patterns)
        {
            var page = ManualPatterns(sessionUri);
            var picked = patterns?.Select(p => p.UserSelection?.EnglishString).ToList();
            if (page == null || picked.Count != page.Count
                || page.Where((row, i) => !row.ChoicesList.Any(c => c.Identifier.EnglishString == picked[i])).Any())
            {
                return false;
            }
            Log("aligned the print heads to patterns " + string.Join(" ", picked));
            EndAlignment(PenCalibrationState.IDLE);
            return true;
        }

        private StandInPrintJob Start(string page)
        {
            var job = new StandInPrintJob { Uri = "/Jobs/JobList/" + (Jobs.Count + 1), Page = page, State = FWJobState.PROCESSING };
            Jobs.Add(job);
            return job;
        }

        private StandInPrintJob BeginAlignment(string page, PenCalibrationState state)
        {
            _alignment = Start(page);
            _alignment.SessionUri = "/Calibration/Session/" + Jobs.Count;
            CalibrationState = state;
            return _alignment;
        }

        private StandInPrintJob ResumeAlignment(PenCalibrationState state)
        {
            _alignment.State = FWJobState.PROCESSING;
            CalibrationState = state;
            return _alignment;
        }

        private void EndAlignment(PenCalibrationState state)
        {
            _alignment = null;
            CalibrationState = state;
        }

        /// <summary>
        /// The job's step is done: a page printed, or the alignment page read.
        /// </summary>
        private void Finish(StandInPrintJob job)
        {
            job.State = FWJobState.COMPLETED;
            if (job == _alignment && CalibrationState == PenCalibrationState.ScanInProgress)
            {
                Log("scanned the alignment page, aligned the print heads");
                EndAlignment(PenCalibrationState.Off);
                return;
            }
            PageCount += job.Impressions;
            Log("printed " + job.Page);
            if (job != _alignment)
            {
                return;
            }
            switch (CalibrationState)
            {
                case PenCalibrationState.CLEAN:
                    Log("read the alignment page, aligned the print heads");
                    EndAlignment(PenCalibrationState.IDLE);
                    break;
                case PenCalibrationState.PRINTING_PEN_ALIGNMENT_PAGE:
                    CalibrationState = PenCalibrationState.PRINTHEAD_ALIGNMENT_MANUAL;
                    break;
                case PenCalibrationState.PenInProgress:
                    CalibrationState = PenCalibrationState.ScanReady;
                    break;
            }
        }

        private void Log(string what)
        {
            EventLog.Add($"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} {what}");
        }
    }
}
