/*
 * Defines setup helpers: checking a security key against current Wi-Fi network info, async printer
 * discovery optionally limited to a list of provider GUIDs, searches for beaconing printers by
 * SSID or into a given list, and checks of printer IP addresses and UUIDs.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.SetupUtils.Abstractions
{
    /// <summary>
    /// Setup utilities interface
    /// </summary>
    public interface ISetupUtils
    {
        bool ValidateSecurityKey(Jarvis.Definitions.IWifiNetworkInfo currentNetworkInfo, string securityKey);

        Task<System.Collections.Generic.List<CoreVm.SmartAppDeviceDataContract>> DiscoverPrinters(System.Collections.Generic.List<Guid> providers = null);

        Task<System.Collections.Generic.List<CoreVm.SmartAppDeviceDataContract>> FindBeaconingPrinters(string ssid);

        Task<bool> FindBeaconingBlePrinters(System.Collections.Generic.List<CoreVm.SmartAppDeviceDataContract> beaconingPrintersList);

        bool IsInvalidIpAddress(string printerIpAddress);

        bool IsInvalidUuid(string printerUuid);

    }
}
