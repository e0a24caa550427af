// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): turns a discovered device into a device contract, and checks a device's connection.
using System.Threading.Tasks;
using IXVEVO.Jarvis.Discovery;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public static class DeviceDataContractExtensions
    {
        /// <summary>
        /// A contract over the discovered device (not a copy).
        /// </summary>
        public static DeviceDataContract AsDeviceDataContract(this DiscoveredDevice device)
        {
            return new DeviceDataContract(device);
        }

        /// <summary>
        /// Whether the printer answers at the device's network address; with updateDevice the
        /// answer goes into the device.
        /// </summary>
        public static Task<bool> VerifyNetworkConnection(IConnectionHelper connectionHelper, DeviceDataContract device, bool updateDevice)
        {
            return connectionHelper.VerifyNetworkConnection(device, updateDevice);
        }

        public static Task<bool> VerifyUsbConnection(IConnectionHelper connectionHelper, DeviceDataContract device)
        {
            return connectionHelper.VerifyUsbConnection(device);
        }

        /// <summary>
        /// Whether the printer answers over the device's connection: its network address, else its
        /// USB cable.
        /// </summary>
        public static Task<bool> VerifyDeviceConnection(IConnectionHelper connectionHelper, DeviceDataContract device, bool updateDevice)
        {
            return device.IsNetworkConnected ? connectionHelper.VerifyNetworkConnection(device, updateDevice) : connectionHelper.VerifyUsbConnection(device);
        }
    }
}
