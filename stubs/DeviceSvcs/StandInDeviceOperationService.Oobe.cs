// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer setup's operations over the
// stand-in printers. A printer in setup mode answers over its setup network while this computer is joined to it, and
// over its Bluetooth LE beacon; a printer attached by USB answers over the cable. A printer given a Wi-Fi network joins
// it when the network is in range on a band it has and the key is the network's password (any for an open one): it
// leaves setup mode and is on the network at the next free local address, under its Bonjour name. Each change goes to the printer's event log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Discovery;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        /// <summary>
        /// The printer's ports of the kinds asked for: those its network connection lists, and the
        /// Wi-Fi and wired ports it has; a connected port has the printer's address, Wi-Fi Direct its
        /// own.
        /// </summary>
        public Task<bool> GetIPSettings(DeviceDataContract device, List<ConnectivityPortType> types, Action<List<IPSettings>> setIpSettings)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            var ports = new Dictionary<ConnectivityPortType, bool>(printer.Network?.Ports ?? new Dictionary<ConnectivityPortType, bool>());
            if (printer.HasEthernet && !ports.ContainsKey(ConnectivityPortType.Ethernet))
            {
                ports[ConnectivityPortType.Ethernet] = printer.Network != null && printer.WifiSsid == null;
            }
            if (printer.HasWifi && !ports.ContainsKey(ConnectivityPortType.PrimaryWifi))
            {
                ports[ConnectivityPortType.PrimaryWifi] = printer.WifiSsid != null;
            }
            setIpSettings?.Invoke(ports.Where(p => types.Contains(p.Key)).Select(p => new IPSettings
            {
                ConnectivityPort = p.Key,
                IsConnected = p.Value,
                IPv4Settings = new IPv4Settings
                {
                    IPv4Address = new IPv4AddressSettings { IPv4Address = !p.Value ? null : p.Key == ConnectivityPortType.WifiDirectMode2 ? WifiDirectAddress : printer.Network?.IpAddress }
                }
            }).ToList());
            return Task.FromResult(true);
        }

        public Task<bool> GetWifiNetworks(DeviceDataContract device, Action<List<IWifiNetworkInfo>> setWifiNetworks)
        {
            var printer = Reach(device);
            if (printer == null || !printer.HasWifi)
            {
                return Task.FromResult(false);
            }
            var networks = StandInWifiNetworks.All.Where(n => Supports(printer, n)).GroupBy(n => n.Ssid).Select(aps =>
            {
                var info = aps.OrderByDescending(n => n.Rssi).First().AsNetworkInfo();
                info.Is5GhzSupported = aps.Any(n => n.Is5Ghz);
                info.IsDualBandNetwork = aps.Any(n => n.Is5Ghz) && aps.Any(n => !n.Is5Ghz);
                return info;
            }).ToList();
            setWifiNetworks?.Invoke(networks);
            return Task.FromResult(true);
        }

        public Task<bool> GetPrinter5GhzSupport(DeviceDataContract device, Action<bool> setSupported)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setSupported?.Invoke(printer.WiFi?.Is5GhzSupported == true);
            return Task.FromResult(true);
        }

        public Task<bool> ReconnectAwcPrinter(DeviceDataContract device)
        {
            return Task.FromResult(OverSetupNetwork(Reach(device)));
        }

        public Task<bool> SetActiveWifiProfile(DeviceDataContract device, WifiProfileSettings profile)
        {
            var printer = Reach(device);
            if (printer == null || !(OverSetupNetwork(printer) || printer.Usb != null))
            {
                return Task.FromResult(false);
            }
            printer.ActiveWifiProfile = profile;
            Record(printer, $"Wi-Fi profile {profile.SSID} set");
            return Task.FromResult(true);
        }

        public Task<bool> GetActiveWifiProfile(DeviceDataContract device, Action<WifiProfileSettings> setProfile)
        {
            var printer = Reach(device);
            if (printer?.WifiSsid == null)
            {
                return Task.FromResult(false);
            }
            setProfile?.Invoke(printer.ActiveWifiProfile ?? new WifiProfileSettings { SSID = printer.WifiSsid });
            return Task.FromResult(true);
        }

        public Task<WifiConfigResult> RunSecureAwcConfig(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, Guid sessionId, Action<string, WifiConfigResult> progress)
        {
            var printer = Reach(device);
            return Task.FromResult(Configure(device, OverSetupNetwork(printer) ? printer : null, network, securityKey, progress));
        }

        public Task<WifiConfigResult> RunBleWiFiConfig(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, Guid sessionId, Action<string, WifiConfigResult> progress)
        {
            var printer = Reach(device);
            var beaconing = printer?.WiFi != null && printer.WiFi.BluetoothId != Guid.Empty && printer.WiFi.BluetoothId == device.Discovery.Bluetooth.DeviceId;
            return Task.FromResult(Configure(device, beaconing ? printer : null, network, securityKey, progress));
        }

        public Task AwcGetIpAddressOverWifi(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, CancellationToken token)
        {
            var printer = Reach(device);
            Configure(device, OverSetupNetwork(printer) ? printer : null, network, securityKey, null);
            return Task.CompletedTask;
        }

        public Task AwcGetIpAddressOverTempUsb(DeviceDataContract device, IWifiNetworkInfo network, string securityKey, CancellationToken token)
        {
            var printer = Reach(device);
            Configure(device, printer?.Usb != null ? printer : null, network, securityKey, null);
            return Task.CompletedTask;
        }

        public Task<bool> UpdateDeviceFromProductInfo(DeviceDataContract device, CancellationToken token)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            device.Uuid = printer.Uuid;
            device.SerialNumber = printer.SerialNumber;
            device.ModelName = printer.ModelName;
            device.ModelSeriesName = printer.ModelSeriesName;
            return Task.FromResult(true);
        }

        public Task<bool> IsWifiDirectEnabled(DeviceDataContract device, Action<EnableDisableEnum> setState)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setState?.Invoke(printer.WifiDirect);
            return Task.FromResult(true);
        }

        public Task<bool> SetDirectPrintEnableDisable(DeviceDataContract device, EnableDisableEnum state)
        {
            return Change(device, printer =>
            {
                printer.WifiDirect = state;
                return $"Wi-Fi Direct {state}";
            });
        }

        public Task<bool> GetBizModel(DeviceDataContract device, Action<string> setBizModel, Action<int> setOffer)
        {
            var printer = Reach(device);
            if (printer == null || !printer.CdmSupported || printer.BizModel == null)
            {
                return Task.FromResult(false);
            }
            setBizModel?.Invoke(printer.BizModel);
            setOffer?.Invoke(printer.BizModelOffer);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Whether the printer is in setup mode and this computer is joined to its setup network.
        /// </summary>
        private static bool OverSetupNetwork(StandInPrinter printer)
        {
            return printer?.WiFi != null && printer.WiFi.Mode == DeviceSsidChecker.WirelessMode.AccessPoint
                && CoreWlan.CWInterface.MainInterface.Ssid == printer.WiFi.Ssid;
        }

        private static bool Supports(StandInPrinter printer, StandInWifiNetworks network)
        {
            return !network.Is5Ghz || printer.WiFi?.Is5GhzSupported == true;
        }

        /// <summary>
        /// The printer (null when it cannot be reached) joins the network with the key; the device
        /// gets its address on it.
        /// </summary>
        private WifiConfigResult Configure(DeviceDataContract device, StandInPrinter printer, IWifiNetworkInfo network, string securityKey, Action<string, WifiConfigResult> progress)
        {
            var result = WifiConfigResult.Error;
            var accessPoint = printer == null || network == null ? null : StandInWifiNetworks.Named(network.SSID).FirstOrDefault(n => Supports(printer, n));
            if (accessPoint != null && !accessPoint.Accepts(securityKey))
            {
                result = WifiConfigResult.BadCredentials;
                Record(printer, $"Wi-Fi {network.SSID} refused the key");
            }
            else if (accessPoint != null)
            {
                var mac = printer.WiFi?.Bssid ?? Regex.Replace(printer.Uuid, "-", string.Empty).Substring(20);
                mac = Regex.Replace(mac.Replace(":", string.Empty).ToUpperInvariant(), "(..)(?!$)", "$1:");
                printer.Network = printer.Network ?? new StandInNetworkConnection
                {
                    IpAddress = NextAddress(),
                    HostName = Regex.Replace(printer.ModelName.ToLowerInvariant(), "[^a-z0-9]", string.Empty) + ".local",
                    MacAddress = mac,
                    BonjourName = $"{printer.ModelName} [{mac.Replace(":", string.Empty).Substring(6)}]"
                };
                printer.WifiSsid = network.SSID;
                printer.ActiveWifiProfile = new WifiProfileSettings { SSID = network.SSID, CommunicationMode = network.CommunicationMode, EncryptionType = network.EncryptionType, Password = securityKey };
                printer.WiFi = null;
                device.Discovery.DisplayName = printer.Network.BonjourName;
                device.Discovery.Network = new NetworkDiscoveryInfo
                {
                    IpAddress = printer.Network.IpAddress,
                    Address = printer.Network.MacAddress,
                    DnsHostName = printer.Network.HostName,
                    DnsServiceName = printer.Network.BonjourName,
                    IsOnline = true
                };
                result = WifiConfigResult.Success;
                Record(printer, $"joined Wi-Fi {network.SSID} at {printer.Network.IpAddress}");
            }
            progress?.Invoke(network?.SSID, result);
            return result;
        }

        /// <summary>
        /// The first local address no stand-in printer has.
        /// </summary>
        private string NextAddress()
        {
            var taken = _deviceManager.Printers.Select(p => p.Network?.IpAddress).ToList();
            var next = 1;
            while (taken.Contains("127.0.0." + next))
            {
                next++;
            }
            return "127.0.0." + next;
        }
    }
}
