// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): checks the internet and whether a printer answers.
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.Jarvis.Discovery
{
    public interface IConnectionHelper
    {
        /// <summary>
        /// Whether this computer reaches the internet. The host is not used by the stand-in.
        /// </summary>
        bool IsInternetAvailable(string host = "");

        /// <summary>
        /// Whether the printer answers at its network address; with updateDevice the answer is
        /// written into the device's Discovery.Network.IsOnline.
        /// </summary>
        Task<bool> VerifyNetworkConnection(DeviceDataContract device, bool updateDevice = false);

        Task<bool> VerifyUsbConnection(DeviceDataContract device);

        /// <summary>
        /// Whether a printer answers at this address.
        /// </summary>
        Task<bool> VerifyRemoteConnection(string ipAddress);

        /// <summary>
        /// Whether the discovered printer answers over its connection (network, else USB); with
        /// updateDevice the answer is written into its online state.
        /// </summary>
        Task<bool> VerifyDeviceConnection(DiscoveredDevice device, bool updateDevice = false);
    }
}
