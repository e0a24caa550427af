// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what Smart Tasks reads
// of a printer: its id, what it prints, and its cloud features.
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string DeviceId => Uuid;

        /// <summary>
        /// As last read with the product's characteristics; not kept when the device is saved.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public PrintCapabilities PrintCapabilities { get; set; }

        /// <summary>
        /// Takes its jobs from the cloud when the user is at the printer (private pickup).
        /// </summary>
        public bool IsCloudPullEnabled { get; set; }

        /// <summary>
        /// The cloud recognises the text of what it scans.
        /// </summary>
        public bool IsOcrSupported { get; set; }
    }
}
