// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a printer is to the vendor's cloud: its platform, whether the signed-in user claimed it, and its Smart Security.
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        /// <summary>
        /// The printer's platform, where PlatformIdSpecified says the printer gave it.
        /// </summary>
        public PlatformIdentifierEnum PlatformId { get; set; }

        public bool PlatformIdSpecified { get; set; }

        /// <summary>
        /// Whether the printer is claimed in the signed-in user's cloud account, as last asked.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsClaimedPrinter { get; set; }

        /// <summary>
        /// Whether the printer offers the vendor's Smart Security page.
        /// </summary>
        public bool IsSmartSecuritySupported { get; set; }
    }
}
