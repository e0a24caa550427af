// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): printing over IPP, answered by the stand-in printers:
// directly, or (remote) through the cloud stand-in to a printer the signed-in user claimed, whose jobs are then also followed by
// the printer's cloud address ("ipp-cloud:" and its uuid).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        /// <summary>
        /// The cloud address of a claimed printer's IPP service.
        /// </summary>
        public const string CloudIppScheme = "ipp-cloud:";

        public Task<bool> GetPrinterCapabilities(DeviceDataContract device, Action<PrinterCapabilites> setCapabilities, bool remote)
        {
            var printer = ReachIpp(device, remote);
            if (printer != null)
            {
                setCapabilities?.Invoke(printer.Capabilities());
            }
            return Task.FromResult(printer != null);
        }

        public Task<bool> GetPrinterReadyCapabilities(DeviceDataContract device, Action<List<IMediaCollection>> setMediaColReadyAttributes, bool remote)
        {
            var printer = ReachIpp(device, remote);
            if (printer != null)
            {
                setMediaColReadyAttributes?.Invoke(printer.MediaReady());
            }
            return Task.FromResult(printer != null);
        }

        public Task<bool> IsPrinterAcceptingJobs(DeviceDataContract device, bool remote)
        {
            return Task.FromResult(ReachIpp(device, remote) != null);
        }

        public Task<IIppJobInfo> CreateJobInfo(DeviceDataContract device, bool remote)
        {
            return Task.FromResult<IIppJobInfo>(ReachIpp(device, remote) == null ? null : new IppJobInfo());
        }

        public Task<bool> GetIppStatus(DeviceDataContract device, bool remote)
        {
            return Task.FromResult(ReachIpp(device, remote) != null);
        }

        public Task<bool> ValidateJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote)
        {
            var printer = ReachIpp(device, remote);
            jobInfo.StatusCode = (int)(printer == null ? ResponseStatusCodes.server_service_unavailable : printer.Validate(jobInfo));
            return Task.FromResult(jobInfo.StatusCode == (int)ResponseStatusCodes.successful);
        }

        public Task<IIppJobInfo> CreateJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote)
        {
            var printer = ReachIpp(device, remote);
            var status = printer == null ? ResponseStatusCodes.server_service_unavailable : printer.Validate(jobInfo);
            jobInfo.StatusCode = (int)status;
            if (status == ResponseStatusCodes.successful)
            {
                var job = printer.CreateJob(jobInfo);
                jobInfo.jobID = job.JobId;
                jobInfo.jobUri = job.Uri;
                jobInfo.jobState = 3;
            }
            return Task.FromResult(jobInfo);
        }

        public Task<bool> SendJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote)
        {
            var sent = ReachIpp(device, remote)?.Send(jobInfo.jobID, DocumentPath(jobInfo.DocumentUri)) == true;
            jobInfo.StatusCode = (int)(sent ? ResponseStatusCodes.successful : ResponseStatusCodes.client_document_access_error);
            jobInfo.jobState = sent ? 5 : jobInfo.jobState;
            return Task.FromResult(sent);
        }

        public Task<bool> CloseJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote)
        {
            return Task.FromResult(ReachIpp(device, remote)?.Jobs.Any(j => j.JobId == jobInfo.jobID && j.State != FWJobState.PROCESSING_STOPPED) == true);
        }

        public Task<bool> CancelPrintJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote)
        {
            var canceled = ReachIpp(device, remote)?.Cancel(jobInfo.jobUri) == true;
            jobInfo.StatusCode = (int)(canceled ? ResponseStatusCodes.successful : ResponseStatusCodes.client_not_possible);
            return Task.FromResult(canceled);
        }

        public Task<IIppJobInfo> CreateRemoteIppJobInfo(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization)
        {
            return Task.FromResult<IIppJobInfo>(CloudPrinter(remoteJobResourcePathOrUrl, authorization) == null ? null : new IppJobInfo());
        }

        public Task<bool> GetRemotePrintJobStatus(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization, IIppJobInfo jobInfo)
        {
            var printer = CloudPrinter(remoteJobResourcePathOrUrl, authorization);
            var job = printer?.Jobs.FirstOrDefault(j => j.JobId == jobInfo?.jobID && jobInfo.jobID > 0);
            if (job == null)
            {
                if (jobInfo != null)
                {
                    jobInfo.StatusCode = (int)(printer == null ? ResponseStatusCodes.client_not_authorized : ResponseStatusCodes.client_not_found);
                }
                return Task.FromResult(false);
            }
            jobInfo.jobState = IppJobState(printer.Report(job.Uri).State);
            jobInfo.StatusCode = (int)ResponseStatusCodes.successful;
            return Task.FromResult(true);
        }

        public Task<bool> CancelRemotePrintJob(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization, IIppJobInfo jobInfo)
        {
            var printer = CloudPrinter(remoteJobResourcePathOrUrl, authorization);
            var job = printer?.Jobs.FirstOrDefault(j => j.JobId == jobInfo?.jobID && jobInfo.jobID > 0);
            if (job == null || !printer.Cancel(job.Uri))
            {
                return Task.FromResult(false);
            }
            jobInfo.jobState = IppJobState(FWJobState.Canceled);
            return Task.FromResult(true);
        }

        /// <summary>
        /// The IPP job-state of a job's state (3 pending, 5 processing, 7 canceled, 8 aborted, 9 completed).
        /// </summary>
        public static int IppJobState(FWJobState state)
        {
            switch (state)
            {
                case FWJobState.PROCESSING_STOPPED: return 3;
                case FWJobState.PROCESSING: return 5;
                case FWJobState.Canceled: return 7;
                case FWJobState.COMPLETED: return 9;
                default: return 8;
            }
        }

        /// <summary>
        /// The printer that prints over IPP: directly when it answers; remote, when besides it is claimed by the
        /// signed-in user.
        /// </summary>
        private StandInPrinter ReachIpp(DeviceDataContract device, bool remote, [System.Runtime.CompilerServices.CallerMemberName] string operation = "")
        {
            var printer = Reach(device, operation);
            if (printer == null || !printer.IppSupported)
            {
                return null;
            }
            return !remote || string.Equals(printer.ClaimedBy, LogonServiceActive.Instance?.EmailAddress, StringComparison.OrdinalIgnoreCase) ? printer : null;
        }

        /// <summary>
        /// The claimed printer at the cloud address, when the authorization is the signed-in user's who claimed it.
        /// </summary>
        private StandInPrinter CloudPrinter(string cloudAddress, KeyValuePair<string, string> authorization)
        {
            var logon = LogonServiceActive.Instance;
            if (cloudAddress == null || !cloudAddress.StartsWith(CloudIppScheme) || string.IsNullOrEmpty(logon?.AccessCode) || authorization.Value != logon.AccessCode)
            {
                return null;
            }
            var uuid = cloudAddress.Substring(CloudIppScheme.Length);
            return _deviceManager.Printers.FirstOrDefault(p => p.Online && string.Equals(p.Uuid, uuid, StringComparison.OrdinalIgnoreCase)
                && string.Equals(p.ClaimedBy, logon.EmailAddress, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The file of a document address: a path, or a file URL.
        /// </summary>
        private static string DocumentPath(string documentUri)
        {
            return Uri.TryCreate(documentUri, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : documentUri;
        }
    }
}
