// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations of the printer setup: the
// printer's ports and Wi-Fi networks, giving it a network over its setup network, Bluetooth LE or a USB cable, and what
// it tells of itself on the network.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceOperationService
    {

        /// <summary>
        /// The Wi-Fi networks the printer sees, one entry a name.
        /// </summary>
        Task<bool> GetWifiNetworks(DeviceDataContract device, Action<List<IWifiNetworkInfo>> setWifiNetworks);

        Task<bool> GetPrinter5GhzSupport(DeviceDataContract device, Action<bool> setSupported);

        /// <summary>
        /// Whether the printer in setup mode answers over its setup network.
        /// </summary>
        Task<bool> ReconnectAwcPrinter(DeviceDataContract device);

        /// <summary>
        /// Gives the printer the profile of the network to join.
        /// </summary>
        Task<bool> SetActiveWifiProfile(DeviceDataContract device, WifiProfileSettings profile);


        /// <summary>
        /// Gives the printer in setup mode the network over its setup network, encrypted; the device
        /// gets the printer's address on it.
        /// </summary>
        Task<WifiConfigResult> RunSecureAwcConfig(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, Guid sessionId, Action<string, WifiConfigResult> progress);

        /// <summary>
        /// As RunSecureAwcConfig, over the printer's Bluetooth LE beacon.
        /// </summary>
        Task<WifiConfigResult> RunBleWiFiConfig(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, Guid sessionId, Action<string, WifiConfigResult> progress);

        /// <summary>
        /// Has the printer in setup mode join the network of its profile; the device gets its
        /// address on it, none when it cannot join.
        /// </summary>
        Task AwcGetIpAddressOverWifi(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, CancellationToken token);

        /// <summary>
        /// As AwcGetIpAddressOverWifi, for a printer attached by USB.
        /// </summary>
        Task AwcGetIpAddressOverTempUsb(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, CancellationToken token);

        /// <summary>
        /// Fills the device's identity and model from the printer's product information.
        /// </summary>
        Task<bool> UpdateDeviceFromProductInfo(DeviceDataContract device, CancellationToken token);

        Task<bool> IsWifiDirectEnabled(DeviceDataContract device, Action<EnableDisableEnum> setState);

        Task<bool> SetDirectPrintEnableDisable(DeviceDataContract device, EnableDisableEnum state);

        /// <summary>
        /// The business model and offer the printer's cloud services tell; false for a printer
        /// without them.
        /// </summary>
        Task<bool> GetBizModel(DeviceDataContract device, Action<string> setBizModel, Action<int> setOffer);
    }
}
