using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Discovery;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// A printer in the setup's printer lists: one in setup mode (its setup network is BeaconData)
    /// or one discovery found on the network or over USB.
    /// </summary>
    public class OobeDeviceVm
    {
        public OobeDeviceVm(SmartAppDeviceDataContract device)
        {
            DiscoveredData = device;
            DisplayName = string.IsNullOrEmpty(device.ModelName) ? device.DisplayName : device.ModelName;
            IsOnline = device.IsOnline;
            BeaconData = device.Discovery.WiFi?.Mode == DeviceSsidChecker.WirelessMode.AccessPoint ? device.Discovery.WiFi : null;
        }

        /// <summary>
        /// A printer discovery found; its connection is told with the resource's texts.
        /// </summary>
        public OobeDeviceVm(SmartAppDeviceDataContract device, IResourceInstance resourceInstance)
            : this(device)
        {
            ConnectionText = device.IsNetworkConnected ? device.IpAddress : resourceInstance?.GetString("ConnectedToUsb/Text");
        }

        public SmartAppDeviceDataContract DiscoveredData { get; }

        /// <summary>
        /// The setup network of a printer in setup mode, else null.
        /// </summary>
        public WiFiDiscoveryInfo BeaconData { get; }

        public string DisplayName { get; }

        /// <summary>
        /// How the printer is connected (its address, or USB); null for a printer in setup mode.
        /// </summary>
        public string ConnectionText { get; }

        public bool IsNetworkConnected => DiscoveredData.IsNetworkConnected;

        public string IpAddress => DiscoveredData.IpAddress;

        public bool IsOnline { get; set; }
    }
}
