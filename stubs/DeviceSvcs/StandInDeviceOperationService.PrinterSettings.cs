// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): answers the printer settings' operations from the stand-in printer's state and changes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        /// <summary>
        /// The address a printer gives itself for Wi-Fi Direct.
        /// </summary>
        private const string WifiDirectAddress = "192.168.223.1";

        /// <summary>
        /// The user name of a printer's administrator.
        /// </summary>
        private const string AdminUser = "admin";

        public Task<bool> GetHostName(DeviceDataContract device, Action<string> setHostName)
        {
            var network = Reach(device)?.Network;
            if (network == null)
            {
                return Task.FromResult(false);
            }
            device.HostName = network.HostName;
            setHostName?.Invoke(network.HostName);
            return Task.FromResult(true);
        }

        public Task<bool> GetMacAddress(DeviceDataContract device)
        {
            var network = Reach(device)?.Network;
            if (network == null)
            {
                return Task.FromResult(false);
            }
            device.MacAddress = network.MacAddress.Replace(":", string.Empty);
            return Task.FromResult(true);
        }

        public Task<bool> GetProductUsagePrinterSubunitTotalImpressionsCounter(DeviceDataContract device, Action<int> setCount)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setCount?.Invoke(printer.PageCount);
            return Task.FromResult(true);
        }

        public Task<bool> GetNetAppsInfo(DeviceDataContract device, Action<NetAppsInfoContainer> setInfo)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            var wifiDirect = printer.Network != null && printer.Network.Ports.TryGetValue(ConnectivityPortType.WifiDirectMode2, out var on) && on;
            setInfo?.Invoke(new NetAppsInfoContainer
            {
                BonjourName = printer.Network?.BonjourName,
                WifiDirectPrintEnabled = wifiDirect ? EnableDisableEnum.Enable : EnableDisableEnum.Disable
            });
            return Task.FromResult(true);
        }

        /// <summary>
        /// The radio is on in a printer with a Wi-Fi port; the administrator never turned it off.
        /// </summary>
        public Task<bool> GetWifiPowerStateAndWifiAdminDisabledState(DeviceDataContract device, Action<PowerState> setPowerState, Action<bool> setAdminDisabled)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            var wifi = printer.Network != null && printer.Network.Ports.ContainsKey(ConnectivityPortType.Wifi);
            setPowerState?.Invoke(wifi ? PowerState.On : PowerState.Unknown);
            setAdminDisabled?.Invoke(false);
            return Task.FromResult(true);
        }

        public Task<bool> GetSystemSettings(DeviceDataContract device, Action<SystemSettingsContainer> setSettings)
        {
            var settings = Reach(device)?.Settings;
            if (settings == null)
            {
                return Task.FromResult(false);
            }
            setSettings?.Invoke(new SystemSettingsContainer
            {
                CountryRegion = settings.CountryRegion,
                SupportedCountriesAndRegions = settings.CountriesAndRegions.ToList(),
                Language = settings.Language,
                SupportedLanguages = settings.Languages.ToList(),
                AutoOffMinutes = settings.AutoOffMinutes,
                SupportedAutoOffMinutes = settings.AutoOffChoices.ToList()
            });
            return Task.FromResult(true);
        }

        public Task<bool> SetCountryAndRegionName(DeviceDataContract device, string countryRegion, NetworkCredential credential = null)
        {
            return Change(device, credential, s => s.CountriesAndRegions.Contains(countryRegion), s => s.CountryRegion = countryRegion);
        }

        public Task<bool> SetDeviceLanguage(DeviceDataContract device, string language, NetworkCredential credential = null)
        {
            return Change(device, credential, s => s.Languages.Contains(language), s => s.Language = language);
        }

        public Task<bool> SetAutoOffTime(DeviceDataContract device, int minutes, NetworkCredential credential = null)
        {
            return Change(device, credential, s => s.AutoOffChoices.Contains(minutes), s => s.AutoOffMinutes = minutes);
        }

        /// <summary>
        /// Changes the printer's settings where it answers, offers the value and, with an
        /// administrator password, the credential gives it.
        /// </summary>
        private Task<bool> Change(DeviceDataContract device, NetworkCredential credential, Func<StandInSystemSettings, bool> offers, Action<StandInSystemSettings> change)
        {
            var printer = Reach(device);
            var settings = printer?.Settings;
            if (settings == null || !offers(settings))
            {
                return Task.FromResult(false);
            }
            if (!string.IsNullOrEmpty(printer.AdminPassword) && (credential?.UserName != AdminUser || credential.Password != printer.AdminPassword))
            {
                _deviceManager.Logger?.LogInfo(LogLevel.Info, $"{printer}: the administrator password is wanted");
                return Task.FromResult(false);
            }
            change(settings);
            return Task.FromResult(true);
        }
    }
}
