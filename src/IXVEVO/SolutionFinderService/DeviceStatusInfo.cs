/*
 * A plain status record for one device, implementing IDeviceStatusInfo with settable names,
 * identifiers, firmware version and a network-connected flag.
 */
using IXVEVO.SolutionFinderService.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.SolutionFinderService
{
    /// <summary>
    /// Device status information
    /// </summary>
    public class DeviceStatusInfo : IDeviceStatusInfo
    {
        public DeviceStatusInfo()
        {
            // Status holds StatusNaValue until a caller assigns it; the strings stay null and
            // IsNetworkConnected stays false.
            Status = StatusType.StatusNaValue;
        }
        public string DisplayName { get; set; }
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public string ServiceId { get; set; }
        public string ProductNumber { get; set; }
        public StatusType Status { get; set; }
        public string FirmwareVersion { get; set; }
        public bool IsNetworkConnected { get; set; }
    }
}
