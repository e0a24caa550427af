// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): turns a discovered device into a device contract, and checks a contract's connection through the connection helper.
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
        /// Whether the printer answers at its network address; with updateDevice its address is
        /// refreshed.
        /// </summary>
        public static Task<bool> VerifyNetworkConnection(this IConnectionHelper helper, DeviceDataContract device, bool updateDevice)
        {
            return helper.VerifyNetworkConnection(device, updateDevice);
        }

        public static Task<bool> VerifyUsbConnection(this IConnectionHelper helper, DeviceDataContract device)
        {
            return helper.VerifyUsbConnection(device);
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
