/*
 * Message reporting a device change as added, changed or removed, with the device's data contract;
 * the device argument may be omitted, which leaves Device null.
 */
using IXVEVO.CoreVm;
using System;

namespace IXVEVO.Libs.EventAggregator
{
    /// <summary>
    /// Device Change message
    /// </summary>
    public class DeviceChangeMessage
    {
        public enum ChangeType
        {
            Added,
            Changed,
            Removed
        }
        public ChangeType Type { get; set; }
        public SmartAppDeviceDataContract Device { get; set; }

        public DeviceChangeMessage(ChangeType type, SmartAppDeviceDataContract deviceInfo=null)
        {
            this.Type = type;
            this.Device = deviceInfo;
        }
    }
}
