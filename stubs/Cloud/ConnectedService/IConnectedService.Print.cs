// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): printing to a claimed printer through the
// cloud: the printer's print settings and status, uploading the file to the cloud's storage, rendering it for preview or print,
// downloading what was rendered.
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial interface IConnectedService
    {
        /// <summary>
        /// Gives the signed-in user's claimed printer of the uuid (or serial number); false when there is none.
        /// </summary>
        Task<bool> SelectClaimedPrinterByUuid(ILogonService logonService, string uuid, string serialNumber, Action<IConnectedRemotePrinter> setPrinter);

        /// <summary>
        /// Reads the printer's print settings into claimedPrinterSettings.
        /// </summary>
        Task<bool> UpdateDeviceSettings(ILogonService logonService, IConnectedRemotePrinter printer);

        /// <summary>
        /// Reads the printer's status into claimedPrinterDetailedStatus.
        /// </summary>
        Task<bool> UpdateDeviceDetailedStatus(ILogonService logonService, IConnectedRemotePrinter printer);

        /// <summary>
        /// Uploads the file to the signed-in user's cloud storage for the printer; the job with its
        /// DownloadLink, or null when it could not.
        /// </summary>
        Task<IConnectedRemoteJob> UploadToStorage(ILogonService logonService, string printerId, string localFilePath);

        /// <summary>
        /// Starts rendering the uploaded file (at the link) for preview or for print; the job with its JobLink
        /// and Status.
        /// </summary>
        Task<IConnectedRemoteJob> CreateRenderJob(ILogonService logonService, IConnectedRemoteJob job, IConnectedRemotePrinter printer, Uri downloadLink, bool preview);

        /// <summary>
        /// The render job's Status (DONE, with the JobRetrievalLink of what it rendered; ABORTED, with the ErrorCode).
        /// </summary>
        Task<IConnectedRemoteJob> GetRenderJobStatus(ILogonService logonService, IConnectedRemoteJob job, Uri jobLink);

        /// <summary>
        /// Writes what the job rendered to the file.
        /// </summary>
        Task<IConnectedRemoteJob> DownloadRenderedJob(IConnectedRemoteJob job, IHPFile file);

        /// <summary>
        /// Fills the IPP job with the remote job's document, id and settings.
        /// </summary>
        IIppJobInfo UpdateJobInfoFromRemoteJob(IConnectedRemoteJob job, IIppJobInfo jobInfo);
    }
}
