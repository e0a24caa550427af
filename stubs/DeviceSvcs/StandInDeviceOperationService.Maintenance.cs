// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the print-quality operations: the pages a printer prints by itself, their jobs, and the alignment of its print heads, answered by the stand-in printers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        public Task<List<InternalPrintPageType>> GetInternalPrintCapabilities(DeviceDataContract device)
        {
            return Task.FromResult(Reach(device)?.InternalPrintPages.ToList());
        }

        public Task<bool> InitiateInternalPrintJob(DeviceDataContract device, InternalPrintPageType pageType, Action<string> setJobUri)
        {
            var job = Reach(device)?.Print(pageType);
            if (job != null)
            {
                setJobUri?.Invoke(job.Uri);
            }
            return Task.FromResult(job != null);
        }

        /// <summary>
        /// The printer runs print jobs only.
        /// </summary>
        public Task<bool> AreAllJobsInJobCategoryIdle(DeviceDataContract device, FWJobCategory category, Action<bool> setIsIdle)
        {
            var printer = Reach(device);
            if (printer != null)
            {
                setIsIdle?.Invoke(printer.Jobs.All(j => j.State != FWJobState.PROCESSING));
            }
            return Task.FromResult(printer != null);
        }

        /// <summary>
        /// A job the printer does not have, or a printer that does not answer, reads as ABORTED.
        /// </summary>
        public Task<FWJobState> GetJobState(DeviceDataContract device, string jobUri, Action<string> setSessionUri)
        {
            var job = Reach(device)?.Report(jobUri);
            if (job == null)
            {
                return Task.FromResult(FWJobState.ABORTED);
            }
            setSessionUri?.Invoke(job.SessionUri);
            return Task.FromResult(job.State);
        }

        public Task<bool> CancelPrintJob(DeviceDataContract device, string jobUri)
        {
            return Task.FromResult(Reach(device)?.Cancel(jobUri) == true);
        }

        public Task<PenAlignmentMode> GetPenAlignmentMode(DeviceDataContract device)
        {
            return Task.FromResult(Reach(device)?.PenAlignmentMode ?? PenAlignmentMode.NotSupported);
        }

        public Task<PenCalibrationState> GetCalibrationState(DeviceDataContract device)
        {
            return Task.FromResult(Reach(device)?.CalibrationState ?? PenCalibrationState.Unknown);
        }

        public Task<string> SetCalibrationState(DeviceDataContract device, PenCalibrationState state, string sessionUri)
        {
            return Task.FromResult(Reach(device)?.Align(state, sessionUri)?.Uri);
        }

        public Task<bool> GetManualSupportedPatterns(DeviceDataContract device, string sessionUri, Action<List<RowPatterns>> setPatterns)
        {
            var patterns = Reach(device)?.ManualPatterns(sessionUri);
            if (patterns != null)
            {
                setPatterns?.Invoke(patterns);
            }
            return Task.FromResult(patterns != null);
        }

        public Task<bool> SetManualSelectedPatterns(DeviceDataContract device, string sessionUri, List<RowPatterns> patterns)
        {
            return Task.FromResult(Reach(device)?.AlignManually(sessionUri, patterns) == true);
        }
    }
}
