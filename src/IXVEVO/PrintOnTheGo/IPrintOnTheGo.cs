using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Http;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.PrintOnTheGo
{
    /// <summary>
    /// Possible job status
    /// </summary>
    public enum JobStatus
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Job success
        /// </summary>
        Success = 0,

        /// <summary>
        /// Cancelled by the user
        /// </summary>
        Cancelled,

        /// <summary>
        /// Invalid print setting argument
        /// </summary>
        InvalidArgument,

        /// <summary>
        /// No device id information
        /// </summary>
        InvalidDevice,

        /// <summary>
        /// No user credential set
        /// </summary>
        InvalidUser,

        /// <summary>
        /// User settings not received
        /// </summary>
        InvalidSettings,

        /// <summary>
        /// Printer capabilities not valid
        /// </summary>
        InvalidMediaReady,

        /// <summary>
        /// Upload failed
        /// </summary>
        UploadFailed,

        /// <summary>
        /// Job creation failed
        /// </summary>
        JobCreationFailed,

        /// <summary>
        /// Send print job failed
        /// </summary>
        SendPrintFailed
    }

    /// <summary>
    /// Interface for general purpose PoTG
    /// </summary>
    public interface IPrintOnTheGo
    {
        /// <summary>
        /// Upload a file and create a job
        /// </summary>
        /// <param name="ddc">Device record</param>
        /// <param name="filePath">File to print</param>
        /// <param name="settings">Print settings</param>
        /// <param name="statusCallback">Callback to return job status</param>
        Task<bool> SubmitJob(DeviceDataContract ddc, string filePath, PrintSettings settings, Action<PrintJobStatus> statusCallback, CancellationToken token);

        /// <summary>
        /// Upload a file and create a job
        /// </summary>
        /// <param name="ddc">Device record</param>
        /// <param name="file">File to print</param>
        /// <param name="settings">Print settings</param>
        /// <param name="statusCallback">Callback to return job status</param>
        Task<bool> SubmitJob(DeviceDataContract ddc, IHPFile file, PrintSettings settings, Action<PrintJobStatus> statusCallback, CancellationToken token);

        /// <summary>
        /// Results arrive through the callback, not the return value. The bool only reports the
        /// outcome.
        /// </summary>
        Task<bool> GetPrinterReadyCapabilities(DeviceDataContract ddc, Action<List<Jarvis.DeviceSvcs.Ipp.IMediaCollection>> setMediaColReadyAttributes);
    }
}
