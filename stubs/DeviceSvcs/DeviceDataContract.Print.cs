// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what printing asks of a device: its USB
// instance, whether it can hold jobs for pickup from the cloud, whether it is a large-format (roll) printer.
namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class DeviceDataContract
    {
        public string WinUsbDeviceInstancePath { get; set; }

        public bool IsCloudPullSupported { get; set; }

        public bool IsCloudPullSettable { get; set; }

        public bool IsDesignJetDevice { get; set; }
    }
}
