using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;

namespace Chimera.Discovery.DataModel
{
    /// <summary>
    /// A printer as scanning sees it: how its scanner is reached.
    /// </summary>
    public class DiscoveredDevice
    {
        public enum DeviceType
        {
            Network,
            Usb
        }

        public DeviceType Type { get; private set; }

        /// <summary>
        /// The scanning device of the printer, or null for a printer reached neither over the network
        /// nor by USB.
        /// </summary>
        public static Task<DiscoveredDevice> CreateDevice(DeviceDataContract device)
        {
            if (device == null || !(device.IsNetworkConnected || device.IsUsbConnected))
            {
                return Task.FromResult<DiscoveredDevice>(null);
            }
            return Task.FromResult(new DiscoveredDevice { Type = device.IsNetworkConnected ? DeviceType.Network : DeviceType.Usb });
        }
    }
}
