/*
 * Carries the kind of device change (added, changed or removed) and, optionally, the affected
 * device record to event handlers; Device stays null when the constructor gets no device.
 */
using System;
using IXVEVO.CoreVm;

namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    public class DeviceChangedEventArgs : EventArgs
    {
        public enum ChangeType
        {
            Added,
            Changed,
            Removed
        }
        public ChangeType Type { get; set; }
        public SmartAppDeviceDataContract Device { get; set; }


        public DeviceChangedEventArgs(ChangeType type, SmartAppDeviceDataContract deviceInfo = null)
        {
            Type = type;
            Device = deviceInfo;
        }
    };
}
