// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): printing over IPP, to the printer directly or, for
// remote, through the vendor's cloud to a printer the signed-in user claimed; and the remote jobs' status.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceOperationService
    {
        /// <summary>
        /// Gives what the printer can print; false when it does not answer.
        /// </summary>
        Task<bool> GetPrinterCapabilities(DeviceDataContract device, Action<PrinterCapabilites> setCapabilities, bool remote);

        /// <summary>
        /// Gives the paper loaded in the printer's sources; false when it does not answer.
        /// </summary>
        Task<bool> GetPrinterReadyCapabilities(DeviceDataContract device, Action<List<IMediaCollection>> setMediaColReadyAttributes, bool remote);

        Task<bool> IsPrinterAcceptingJobs(DeviceDataContract device, bool remote);

        /// <summary>
        /// A job to fill in and send; null when the printer does not answer.
        /// </summary>
        Task<IIppJobInfo> CreateJobInfo(DeviceDataContract device, bool remote);

        Task<bool> GetIppStatus(DeviceDataContract device, bool remote);

        /// <summary>
        /// Whether the printer can print the job's settings (its StatusCode says why not).
        /// </summary>
        Task<bool> ValidateJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote);

        /// <summary>
        /// The job with the id and address the printer gave it; its jobID stays -1 when the printer made none.
        /// </summary>
        Task<IIppJobInfo> CreateJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote);

        /// <summary>
        /// Sends the job's document (DocumentUri); false when the printer cannot take it.
        /// </summary>
        Task<bool> SendJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote);

        Task<bool> CloseJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote);

        /// <summary>
        /// Cancels the job; false when it was no longer running.
        /// </summary>
        Task<bool> CancelPrintJob(DeviceDataContract device, IIppJobInfo jobInfo, bool remote);

        /// <summary>
        /// A job of the remote printer at the cloud address, for the user of the authorization; null when
        /// the user may not reach it.
        /// </summary>
        Task<IIppJobInfo> CreateRemoteIppJobInfo(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization);

        /// <summary>
        /// Reads the remote job's state (jobState) into it; false, with its StatusCode, when the cloud cannot.
        /// </summary>
        Task<bool> GetRemotePrintJobStatus(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization, IIppJobInfo jobInfo);

        /// <summary>
        /// Cancels the remote job and reads its state into it.
        /// </summary>
        Task<bool> CancelRemotePrintJob(string remoteJobResourcePathOrUrl, KeyValuePair<string, string> authorization, IIppJobInfo jobInfo);
    }
}
