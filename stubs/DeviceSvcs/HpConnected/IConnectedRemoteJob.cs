// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a print job sent to a printer through
// the vendor's cloud: the file uploaded, its rendering, the job the printer made of it, the settings, and the flags
// the activity list keeps on it.
using System;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public interface IConnectedRemoteJob
    {
        string JobName { get; set; }

        string PrinterMakeModel { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        uint Flags { get; set; }

        uint StatusID { get; set; }

        uint EntryID { get; set; }

        int JobID { get; set; }

        string PrinterUuid { get; set; }

        string RemoteIppResourcePath { get; set; }

        string LocalFilePath { get; set; }

        string MimeType { get; set; }

        string DownloadLink { get; set; }

        string JobRetrievalLink { get; set; }

        string JobUriLink { get; set; }

        string DocumentUri { get; set; }

        string DocumentName { get; set; }

        string DocFormat { get; set; }

        bool IsBorderless { get; set; }

        int Copies { get; set; }

        string Media { get; set; }

        string MediaType { get; set; }

        string MediaSource { get; set; }

        string Sides { get; set; }

        int OrientationRequested { get; set; }

        uint PrintQuality { get; set; }

        string PrintColorMode { get; set; }

        string PageRange { get; set; }

        string UploadLink { get; set; }

        string StorageLink { get; set; }

        string RenderToPrintLink { get; set; }

        string RenderToPdfLink { get; set; }

        string JobLink { get; set; }

        string Status { get; set; }

        string ErrorCode { get; set; }

        int JobImpressions { get; set; }

        string ReleaseIntent { get; set; }

        string AutoMediaSize { get; set; }

        float RollWidthInCm { get; set; }

        bool IsDesignJet { get; set; }

        /// <summary>
        /// Sets or clears the flag bits; true when that changed Flags.
        /// </summary>
        bool SetFlag(uint flag, bool bSet = true);

        bool IsFlagSet(uint flag);
    }
}
