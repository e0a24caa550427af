// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): turns a discovered device into a device contract.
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
    }
}
