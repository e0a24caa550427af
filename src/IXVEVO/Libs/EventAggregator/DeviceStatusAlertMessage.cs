/*
 * Message pairing a device status with an integer count, both set by the constructor and publicly
 * settable afterward.
 */
using IXVEVO.Jarvis.DeviceSvcs;


namespace IXVEVO.Libs.EventAggregator
{
    public class DeviceStatusAlertMessage
    {
        public DeviceStatusAlertMessage(IDeviceStatus newStatus, int count)
        {
            this.DeviceStatus = newStatus;
            this.Count = count;
        }

        public IDeviceStatus DeviceStatus { get; set; }

        public int Count { get; set; }
    }

}
