// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the printer setup reads of a device:
// its kind of printer and whether it is reached only over the cloud.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        /// <summary>
        /// A laser printer: its supplies are toner.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsTonerDevice => Supplies != null && Supplies.Any(s => string.Equals(s.SupplyType, "toner", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A printer of the user's cloud account that this computer reaches neither on the network
        /// nor over USB.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsRemotePrinter => IsClaimedPrinter && !IsNetworkConnected && !IsUsbConnected;
    }
}
