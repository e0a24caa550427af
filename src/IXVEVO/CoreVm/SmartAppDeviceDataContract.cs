using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Discovery;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace IXVEVO.CoreVm
{
	/// <summary>
	/// A data contract for the information needed and used by the applications in the device lists.
	/// </summary>
	public class SmartAppDeviceDataContract : DeviceDataContract
	{
		public SmartAppDeviceDataContract()
		{
			Init();
		}

		public SmartAppDeviceDataContract(DiscoveredDevice device)
			: base(device)
		{
			Init();
		}

		/// <summary>
		/// Both constructors call this, so TrayLevelInfo starts at -1 rather than 0, whether the
		/// contract is built empty or from a discovered device.
		/// </summary>
		private void Init()
		{
			TrayLevelInfo = -1;
		}

		public bool OwsCompleted { get; set; }
		public int OobeFlowEntries { get; set; }
		public string SupplyType { get; set; }

		#region Xml Ignore

		/// <summary>
		/// Flag indicating whether the device support ePrint of internal printing
		/// </summary>
		[IgnoreDataMember]
		[XmlIgnore]
		public bool IsInternalPrinterSupported { get; set; }

		/// <summary>
		/// Properties marked with these attributes are skipped by both the data contract and XML
		/// serializers. Only IsEnableRemoteAccessCalled and TrayLevelInfo in this region survive a
		/// save and reload.
		/// </summary>
		[IgnoreDataMember]
		[XmlIgnore]
		public SupportState EPrintSupportState { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public SupportState PenCleaningSupportState { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public SupportState PenAlignmentSupportState { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public SupportState EPrintAdminSupportState { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public string PrinterCloudId { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public string MnsReferenceId { get; set; }
		[DataMember(Name = "IsEnableRemoteAccessCalled")]
		[XmlElement(ElementName = "IsEnableRemoteAccessCalled")]
		public bool IsEnableRemoteAccessCalled { get; set; }
		[DataMember(Name = "TrayLevelInfo")]
		[XmlElement(ElementName = "TrayLevelInfo")]
        public int TrayLevelInfo { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
		public bool IsRemoteOnline { get; set; }
		[IgnoreDataMember]
		[XmlIgnore]
        public bool IsCdmCloudServiceSupported { get; set; }
		#endregion

		/// <summary>
		/// Initialize instance from a similar instance.
		/// </summary>
		/// <param name="other">Another device contract instance.</param>
		/// <param name="preferIpv4">Flag indicating whether Ipv4 address should be preferred.</param>
		/// <param name="forceInit">If <code>false</code>, fields are initialized if and only if they are null or empty.
		/// Otherwise, all are always initialized.</param>
		public void InitializeFrom(SmartAppDeviceDataContract other, bool preferIpv4 = false, bool forceInit = false)
		{
			// The base fields are merged first, always. The fields below are merged only when
			// forced or when both records describe the same discovered device.
			InitializeFrom((DeviceDataContract)other, preferIpv4, forceInit);
			// Only merge if they refer to the same device
			if (forceInit || Discovery.Equals(other.Discovery))
			{
				SupplyType = SelectValue(SupplyType, other.SupplyType);
				// Boolean capabilities merge by OR: once either record has one set, the merged
				// record keeps it.
				IsInternalPrinterSupported = IsInternalPrinterSupported || other.IsInternalPrinterSupported;
				EPrintSupportState = SelectValue(EPrintSupportState, other.EPrintSupportState);
				PenCleaningSupportState = SelectValue(PenCleaningSupportState, other.PenCleaningSupportState);
				PenAlignmentSupportState = SelectValue(PenAlignmentSupportState, other.PenAlignmentSupportState);
				EPrintAdminSupportState = SelectValue(EPrintAdminSupportState, other.EPrintAdminSupportState);
				PrinterCloudId = SelectValue(PrinterCloudId, other.PrinterCloudId);
				MnsReferenceId = SelectValue(MnsReferenceId, other.MnsReferenceId);
				OwsCompleted = OwsCompleted || other.OwsCompleted;
				// A zero or negative count in the other record leaves ours unchanged. A positive
				// count replaces ours, even when ours is larger.
				if (other.OobeFlowEntries > 0)
				{
					OobeFlowEntries = other.OobeFlowEntries;
				}
				TrayLevelInfo = SelectValue(TrayLevelInfo, other.TrayLevelInfo);
				IsEnableRemoteAccessCalled = IsEnableRemoteAccessCalled || other.IsEnableRemoteAccessCalled;
				IsCdmCloudServiceSupported = IsCdmCloudServiceSupported || other.IsCdmCloudServiceSupported;
			}
		}
	}

	public static class SmartAppDeviceDataContractExtensions
	{
		public static SmartAppDeviceDataContract AsSmartAppDeviceDataContract(this DiscoveredDevice dev)
		{
			return new SmartAppDeviceDataContract(dev);
		}
	}
}
