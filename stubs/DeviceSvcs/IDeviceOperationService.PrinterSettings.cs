// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations of the printer settings: the printer's identity details, its network and its own settings.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceOperationService
    {
        /// <summary>
        /// Gives the printer's host name and writes it into the device.
        /// </summary>
        Task<bool> GetHostName(DeviceDataContract device, Action<string> setHostName);

        /// <summary>
        /// Writes the printer's MAC address, twelve hex digits, into the device.
        /// </summary>
        Task<bool> GetMacAddress(DeviceDataContract device);

        /// <summary>
        /// Gives the pages printed over the printer's life.
        /// </summary>
        Task<bool> GetProductUsagePrinterSubunitTotalImpressionsCounter(DeviceDataContract device, Action<int> setCount);

        /// <summary>
        /// Gives the printer's ports of the kinds asked for, each with whether it is connected and its
        /// IPv4 address.
        /// </summary>
        Task<bool> GetIPSettings(DeviceDataContract device, List<ConnectivityPortType> ports, Action<List<IPSettings>> setSettings);

        /// <summary>
        /// Gives the Wi-Fi network the printer is joined to; false when it is joined to none.
        /// </summary>
        Task<bool> GetActiveWifiProfile(DeviceDataContract device, Action<WifiProfileSettings> setProfile);

        Task<bool> GetNetAppsInfo(DeviceDataContract device, Action<NetAppsInfoContainer> setInfo);

        Task<bool> GetWifiPowerStateAndWifiAdminDisabledState(DeviceDataContract device, Action<PowerState> setPowerState, Action<bool> setAdminDisabled);

        /// <summary>
        /// Gives the printer's country or region, language and auto-off with their choices.
        /// </summary>
        Task<bool> GetSystemSettings(DeviceDataContract device, Action<SystemSettingsContainer> setSettings);

        /// <summary>
        /// Sets the printer's country or region; false when the printer does not answer, does not
        /// offer it, or has an administrator password the credential does not give.
        /// </summary>
        Task<bool> SetCountryAndRegionName(DeviceDataContract device, string countryRegion, NetworkCredential credential = null);

        /// <summary>
        /// Sets the printer's language, as SetCountryAndRegionName.
        /// </summary>
        Task<bool> SetDeviceLanguage(DeviceDataContract device, string language, NetworkCredential credential = null);

        /// <summary>
        /// Sets the minutes after which the printer turns itself off, as SetCountryAndRegionName.
        /// </summary>
        Task<bool> SetAutoOffTime(DeviceDataContract device, int minutes, NetworkCredential credential = null);
    }
}
