// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer as the program keeps it, its discovery record plus its characteristics.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Discovery;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        private DiscoveredDevice _discovery;

        public DeviceDataContract()
            : this(null)
        {
        }

        /// <summary>
        /// Wraps the discovered device: names and addresses set here change the discovered device
        /// too.
        /// </summary>
        public DeviceDataContract(DiscoveredDevice device)
        {
            Discovery = device;
            Supplies = new List<SupplyData>();
        }

        /// <summary>
        /// Never null: setting null gives an empty record.
        /// </summary>
        public DiscoveredDevice Discovery
        {
            get { return _discovery; }
            set { _discovery = value ?? new DiscoveredDevice(); }
        }

        public string ProductNumber { get; set; }

        public bool IsScanSupported { get; set; }

        /// <summary>
        /// Whether the printer can scan for the capture (scan) app.
        /// </summary>
        public bool IsCaptureAppSupported { get; set; }

        public SupportState IsIppSupported { get; set; }

        public List<SupplyData> Supplies { get; set; }

        /// <summary>
        /// The printer's status as last read; not kept when the device is saved.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IDeviceStatus Status { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string ModelName
        {
            get { return Discovery.ModelName; }
            set { Discovery.ModelName = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string ModelSeriesName
        {
            get { return Discovery.ModelSeriesName; }
            set { Discovery.ModelSeriesName = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string DisplayName
        {
            get { return Discovery.DisplayName; }
            set { Discovery.DisplayName = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string SerialNumber
        {
            get { return Discovery.SerialNumber; }
            set { Discovery.SerialNumber = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string Uuid
        {
            get { return Discovery.Uuid; }
            set { Discovery.Uuid = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string IpAddress
        {
            get { return Discovery.Network?.IpAddress; }
            set { NetworkPart.IpAddress = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string HostName
        {
            get { return Discovery.Network?.DnsHostName; }
            set { NetworkPart.DnsHostName = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string MacAddress
        {
            get { return Discovery.Network?.Address; }
            set { NetworkPart.Address = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsNetworkConnected
        {
            get { return Discovery.IsNetworkConnected; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsUsbConnected
        {
            get { return Discovery.IsUsbConnected; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsOnline
        {
            get { return Discovery.IsOnline; }
        }

        /// <summary>
        /// Whether this computer has a print queue for the printer.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsAssociated
        {
            get { return Discovery.IsAssociated; }
        }

        private NetworkDiscoveryInfo NetworkPart
        {
            get { return Discovery.Network ?? (Discovery.Network = new NetworkDiscoveryInfo()); }
        }

        /// <summary>
        /// Initialize instance from a similar instance.
        /// </summary>
        /// <param name="other">Another device contract instance.</param>
        /// <param name="preferIpv4">Flag indicating whether Ipv4 address should be preferred.</param>
        /// <param name="forceInit">If <code>false</code>, fields are initialized if and only if they are null or empty.
        /// Otherwise, all are always initialized.</param>
        /// <param name="throwIfSerialsNotTheSame">If <code>true</code>, a contract of another serial number is refused.</param>
        /// <exception cref="InvalidOperationException">The serial numbers differ and throwIfSerialsNotTheSame is set.</exception>
        public void InitializeFrom(DeviceDataContract other, bool preferIpv4 = false, bool forceInit = false, bool throwIfSerialsNotTheSame = false)
        {
            if (other == null || ReferenceEquals(other, this))
            {
                return;
            }
            if (throwIfSerialsNotTheSame && !string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(other.SerialNumber)
                && !string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"{other.SerialNumber} is not {SerialNumber}");
            }

            Discovery.Merge(other.Discovery, preferIpv4, forceInit);
            ProductNumber = forceInit ? SelectValue(ProductNumber, other.ProductNumber) : SelectValue(other.ProductNumber, ProductNumber);
            IsScanSupported = IsScanSupported || other.IsScanSupported;
            IsCaptureAppSupported = IsCaptureAppSupported || other.IsCaptureAppSupported;
            IsIppSupported = forceInit ? SelectValue(IsIppSupported, other.IsIppSupported) : SelectValue(other.IsIppSupported, IsIppSupported);
            if (other.Supplies != null && other.Supplies.Count > 0 && (forceInit || Supplies == null || Supplies.Count == 0))
            {
                Supplies = new List<SupplyData>(other.Supplies);
            }
            if (other.Status != null && (forceInit || Status == null))
            {
                Status = other.Status;
            }
        }

        /// <summary>
        /// The other value when it is given, else the current one. A value counts as given when it
        /// is not null, not empty, not the type's default and not a negative number.
        /// </summary>
        protected static T SelectValue<T>(T current, T other)
        {
            return IsGiven(other) ? other : current;
        }

        /// <summary>
        /// Two contracts are the same printer when their discovery records are.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }
            var contract = obj as DeviceDataContract;
            return contract != null && Discovery.Equals(contract.Discovery);
        }

        public override int GetHashCode()
        {
            return Discovery.GetHashCode();
        }

        public override string ToString()
        {
            var connection = IsNetworkConnected ? IpAddress ?? HostName : IsUsbConnected ? "USB" : "not connected";
            return $"{ModelName} [{connection}] serial:{SerialNumber} online:{IsOnline}";
        }

        public string FirmwareVersion { get; set; }

        public string ServiceId { get; set; }

        public string TPNumber { get; set; }

        /// <summary>
        /// The printer's platform, where PlatformIdSpecified says it is known.
        /// </summary>
        public PlatformIdentifierEnum PlatformId { get; set; }

        public bool PlatformIdSpecified { get; set; }

        /// <summary>
        /// How well the printer answers the LEDM protocol.
        /// </summary>
        public SupportState LedmSupportState { get; set; }

        /// <summary>
        /// A printer reached through the cloud, and one reached only so.
        /// </summary>
        public bool IsRemotePrinter { get; set; }

        public bool IsRemoteOnly { get; set; }

        public bool IsSmartSecuritySupported { get; set; }

        /// <summary>
        /// Whether the signed-in user has claimed the printer in the cloud.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsClaimedPrinter { get; set; }

        public InstantInkCapability IsInstantInkCapable { get; set; }

        private static bool IsGiven<T>(T value)
        {
            if (value == null)
            {
                return false;
            }
            var text = value as string;
            if (text != null)
            {
                return text.Length > 0;
            }
            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                return false;
            }
            if (value is int || value is long || value is double)
            {
                return Convert.ToDouble(value) >= 0;
            }
            return true;
        }

        /// <summary>
        /// Whether the printer's scanner can be used over its USB connection.
        /// </summary>
        public bool IsWiaScanSupported { get; set; }

        /// <summary>
        /// A laser printer, with toner.
        /// </summary>
        public bool IsTonerDevice { get; set; }
    }
}
