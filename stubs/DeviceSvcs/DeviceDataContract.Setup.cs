// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a printer's online setup leaves on the
// device: its firmware upgrade.
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Ows.Time;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public DeviceFirmwareUpdateInfo FWUpdateInfo { get; set; } = new DeviceFirmwareUpdateInfo();
    }
}
