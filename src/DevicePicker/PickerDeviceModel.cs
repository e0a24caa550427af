using AppKit;
using IXVEVO.CoreVm;

namespace DevicePicker
{
    /// <summary>
    /// A printer as the picker and the pages hold it: its view model, and its online state, which a
    /// page may set until the next connection check.
    /// </summary>
    public class PickerDeviceModel
    {
        public PickerDeviceModel(DeviceVm device)
        {
            Device = device;
        }

        public DeviceVm Device { get; }

        public string ModelName => Device.ModelName;

        public NSImage DeviceImageSmall => Device.DeviceImageSmall == null ? null : new NSImage(Device.DeviceImageSmall);

        public bool IsOnline
        {
            get { return Device.IsOnline; }
            set
            {
                var discovery = Device.DeviceModel.Discovery;
                if (discovery.Network != null)
                {
                    discovery.Network.IsOnline = value;
                }
                else if (discovery.Usb != null)
                {
                    discovery.Usb.IsOnline = value;
                }
            }
        }
    }
}
