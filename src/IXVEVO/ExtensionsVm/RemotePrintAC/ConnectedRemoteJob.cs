/*
 * A serializable data holder for one remote print job, which implements IConnectedRemoteJob.
 * Members marked DataMember take part in data contract serialization. The link and status fields
 * marked IgnoreDataMember and XmlIgnore are left out of both data contract and XML serialization.
 * The copy constructors clone another job field by field through Copy, and SetFlag and IsFlagSet
 * edit the Flags bitmask.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.ExtensionsVm.RemotePrintAC
{
	/// <summary>
	/// Each property starts at the value given by its initializer. For example, StartTime is the
	/// construction time, Copies and OrientationRequested are 1, and Flags is 0x10.
	/// </summary>
	[DataContract()]
	public class ConnectedRemoteJob : IConnectedRemoteJob
  {
		[DataMember()]
    public string JobName { get; set; } = string.Empty;
		[DataMember()]
    public string PrinterMakeModel { get; set; } = string.Empty;
		[DataMember()]
    public DateTime StartTime { get; set; } = DateTime.Now;
		[DataMember()]
    public DateTime EndTime { get; set; } = DateTime.MinValue;
		[DataMember()]
    public uint Flags { get; set; } = (uint)0x00000010; // eCOMPATIBLE_STYPE_ACV;

		[DataMember()]
    public uint StatusID { get; set; }
		[DataMember()]
    public uint EntryID { get; set; }
		[DataMember()]
    public int JobID { get; set; }

    // Add base Job Support
    [DataMember()]
    public string PrinterUuid { get; set; } = string.Empty;
    [DataMember()]
    public string RemoteIppResourcePath { get; set; } = string.Empty;
    [DataMember()]
    public string LocalFilePath { get; set; } = string.Empty;
    [DataMember()]
    public string MimeType { get; set; } = string.Empty;
    [DataMember()]
    public string DownloadLink { get; set; } = string.Empty;
    [DataMember()]
    public string JobRetrievalLink { get; set; } = string.Empty;
    [DataMember()]
    public string JobUriLink { get; set; } = string.Empty;

    // Print settings
    [DataMember()]
    public string DocumentUri { get; set; } = string.Empty;
    [DataMember()]
    public string DocumentName { get; set; } = string.Empty;
    [DataMember()]
    public string DocFormat { get; set; } = string.Empty;
    [DataMember()]
    public bool IsBorderless { get; set; }
    [DataMember()]
    public int Copies { get; set; } = 1;
    [DataMember()]
    public string Media { get; set; } = string.Empty;
    [DataMember()]
    public string MediaType { get; set; } = string.Empty;
    [DataMember()]
    public string MediaSource { get; set; } = string.Empty;
    [DataMember()]
    public string Sides { get; set; } = string.Empty;
    [DataMember()]
    public int OrientationRequested { get; set; } = 1;
    [DataMember()]
    public uint PrintQuality { get; set; } = 1; // Default
    [DataMember()]
    public string PrintColorMode { get; set; } = string.Empty;
    [DataMember()]
    public string PageRange { get; set; } = string.Empty;

    // SDK API
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string UploadLink { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string StorageLink { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string RenderToPrintLink { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string RenderToPdfLink { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string JobLink { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string Status { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string ErrorCode { get; set; } = string.Empty;
    [DataMember()]
    public int JobImpressions { get; set; } = 1;
    [DataMember()]
    public string ReleaseIntent { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public string AutoMediaSize { get; set; } = string.Empty;
    [IgnoreDataMember()]
    [XmlIgnore()]
    public float RollWidthInCm { get; set; }
    [IgnoreDataMember()]
    [XmlIgnore()]
    public bool IsDesignJet { get; set; }

    /// <summary>
    /// Copies members one by one from any IConnectedRemoteJob. A member with no line here keeps its
    /// initializer value in the new object.
    /// </summary>
    void Copy(IConnectedRemoteJob rec)
    {
      StatusID = rec.StatusID;
      EntryID = rec.EntryID;
      JobID = rec.JobID;

      JobName = rec.JobName;
      PrinterMakeModel = rec.PrinterMakeModel;
      StartTime = rec.StartTime;
      EndTime = rec.EndTime;
      Flags = rec.Flags;

      // Base Job Support
      PrinterUuid = rec.PrinterUuid;
      RemoteIppResourcePath = rec.RemoteIppResourcePath;
      LocalFilePath = rec.LocalFilePath;
      MimeType = rec.MimeType;
      DownloadLink = rec.DownloadLink;
      JobRetrievalLink = rec.JobRetrievalLink;
      JobUriLink = rec.JobUriLink;

      DocumentUri = rec.DocumentUri;
      DocumentName = rec.DocumentName;
      DocFormat = rec.DocFormat;

      // IPP printer support
      IsBorderless = rec.IsBorderless;

      Copies = rec.Copies;
      Media = rec.Media;
      MediaType = rec.MediaType;
      MediaSource = rec.MediaSource;
      Sides = rec.Sides;
      OrientationRequested = rec.OrientationRequested;
      PrintQuality = rec.PrintQuality;
      PrintColorMode = rec.PrintColorMode;
      PageRange = rec.PageRange;
      ReleaseIntent = rec.ReleaseIntent;

      // DesignJet Support
      UploadLink = rec.UploadLink;
      StorageLink = rec.StorageLink;
      RenderToPrintLink = rec.RenderToPrintLink;
      RenderToPdfLink = rec.RenderToPdfLink;
      JobLink = rec.JobLink;
      Status = rec.Status;
    }

    public ConnectedRemoteJob() { }

		public ConnectedRemoteJob(IConnectedRemoteJob rec)
		{
			Copy(rec);
		}

		/// <summary>
		/// A RemoteJobRec argument is passed to the same Copy, so the two constructors fill the
		/// object in the same way.
		/// </summary>
		public ConnectedRemoteJob(RemoteJobRec rec)
		{
			Copy(rec);
		}

    bool BIT_SET(uint Mask, uint Bit)
    {
      return (Mask & Bit) == Bit;
    }

    /// <summary>
    /// Sets or clears every bit in flag and reports whether Flags actually changed. For example, if
    /// Flags is 0x10, SetFlag(0x1) makes it 0x11 and returns true, and calling it again returns
    /// false.
    /// </summary>
    public bool SetFlag(uint flag, bool bSet = true)
    {
      uint prevFlags = Flags;
      if (bSet)
        Flags |= flag;
      else
        Flags &= ~flag;

      return (Flags != prevFlags);
    }

    /// <summary>
    /// Returns true only when every bit of flag is set. A flag of 0 always returns true.
    /// </summary>
    public bool IsFlagSet(uint flag)
    {
      return BIT_SET(Flags, flag);
    }
  }
}
