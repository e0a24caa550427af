using IXVEVO.CoreVm;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery.Ble;
using IXVEVO.SetupUtils.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.SetupUtils
{
    public class SetupUtils : ISetupUtils
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ILogHelper _logger;
        private readonly IConnectionHelper _connectionHelper;

        //  NOTE: VERY IMPORTANT that printer discovery regularly *resets* this list.
        //  This fixes 'home' portal issue where if printer changes state from online
        //  to offline, the content of the list, which is potentially allocated here,
        //  is stale and no longer valid!
        private List<SmartAppDeviceDataContract> _deviceList = new List<SmartAppDeviceDataContract>();

        /// <summary>
        /// All three dependencies are required; a null argument throws at construction.
        /// </summary>
        public SetupUtils(IDeviceManager deviceManager, IConnectionHelper connectionHelper, ILogHelper logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            if (connectionHelper == null)
            {
                throw new ArgumentNullException(nameof(connectionHelper));
            }

            _deviceManager = deviceManager;
            _logger = logger;
            _connectionHelper = connectionHelper;
        }

        /// <summary>
        /// Returns false when no network info is given. The key is checked only against length and
        /// character rules for the network's encryption type.
        /// </summary>
        public bool ValidateSecurityKey(IWifiNetworkInfo currentNetworkInfo, string securityKey)
        {
            var ret = false;

            if (currentNetworkInfo != null)
            {
                // Any encryption type other than WEP or WPA/WPA2, including open networks, passes
                // whatever the key.
                ret = true;

                var message = "valid";
                switch (currentNetworkInfo.EncryptionType)
                {
                    case Jarvis.Definitions.WifiEncryptionType.Wep:
                        if (string.IsNullOrEmpty(securityKey))
                        {
                            ret = false;
                            message = "invalid - empty password";
                        }
                        else if (securityKey.Length == 5 || securityKey.Length == 13)
                        {
                            if (!IsAscii(securityKey))
                            {
                                ret = false;
                                message = "invalid - 5/13/non-ascii";
                            }
                        }
                        else if (securityKey.Length == 10 || securityKey.Length == 26)
                        {
                            if (!IsHex(securityKey))
                            {
                                ret = false;
                                message = "invalid - 10/26/non-hex";
                            }
                        }
                        else
                        {
                            ret = false;
                            message = "invalid - bad length";
                        }
                        break;
                    case Jarvis.Definitions.WifiEncryptionType.Wpa:
                    case Jarvis.Definitions.WifiEncryptionType.Wpa2:
                        if (string.IsNullOrEmpty(securityKey))
                        {
                            ret = false;
                            message = "invalid - empty password";
                        }
                        else if (securityKey.Length >= 8 && securityKey.Length <= 63)
                        {
                            if (!IsAscii(securityKey))
                            {
                                ret = false;
                                message = "invalid - 8-63/non-ascii";
                            }
                        }
                        else if (securityKey.Length == 64)
                        {
                            if (!IsHex(securityKey))
                            {
                                ret = false;
                                message = "invalid - 64/non-hex";
                            }
                        }
                        else
                        {
                            ret = false;
                            message = "invalid - bad length";
                        }
                        break;
                }
                _logger?.LogInfo(LogLevel.Debug, "ValidateSecurityKey - WifiEncryptionType=" + currentNetworkInfo.EncryptionType + ", " + message);
            }
            else
            {
                _logger?.LogError("ValidateSecurityKey - currentNetworkInfo was null!");
            }
            return ret;
        }

        /// <summary>
        /// Asynchronously invoke printer discovery.
        /// </summary>
        /// 
        //  NOTE: VERY IMPORTANT that printer discovery regularly *resets* the returned list.
        //  This fixes 'home' portal issue where if printer changes state from online
        //  to offline, the content of the list, which is potentially allocated here,
        //  is stale and no longer valid!
        public async Task<List<SmartAppDeviceDataContract>> DiscoverPrinters(List<Guid> providers = null)
        {
            _logger?.LogEnter("DiscoverPrinters");

            if (providers == null)
            {
                // Default set of providers used when the caller gives none.
                providers = new List<Guid>() 
                {
                    DeviceProviderId.Bonjour, 
                    DeviceProviderId.Wsd, 
                    DeviceProviderId.Associated, 
                    DeviceProviderId.IppUsb, 
                    DeviceProviderId.Usb 
                };
            }

            // Cleared before each search so that printers which went offline since the last search
            // are not returned.
            _deviceList.Clear();  //  NOTE: VERY IMPORTANT!

            var discoveryService = _deviceManager.DeviceDiscoveryService;
            discoveryService.PreferIpV4 = true;
            discoveryService.SetEnabledProviders(providers);
            discoveryService.DiscoveryEvent += OnDeviceFound;

            discoveryService.StartSearch();

            var waitTime = 100;
            // Polls every 100 ms for at most 100 rounds, so discovery waits about 10 seconds
            // unless the service reports the search finished sooner.
            while (discoveryService.SearchActive && waitTime-- > 0)
            {
                await Task.Delay(100);
            }
            // The handler is removed and provider settings are restored after every run. Otherwise
            // later runs would add the handler again and keep this call's provider list.
            discoveryService.StopSearch();
            discoveryService.DiscoveryEvent -= OnDeviceFound;
            discoveryService.RestoreDefaultProviderSettings();

            _logger?.LogExit("DiscoverPrinters");
            // The returned list is the shared field itself, not a copy, and it is cleared at the
            // start of the next call.
            return _deviceList;
        }

        public async Task<List<SmartAppDeviceDataContract>> FindBeaconingPrinters(string ssid)
        {
            _logger?.LogEnter("FindBeaconingPrinters");

            var checkCurrentWifi = false;
            var localSsid = ssid;

            if (!string.IsNullOrEmpty(ssid))
            {
                localSsid = ssid?.ToLower();
                checkCurrentWifi = true;
                _logger?.LogInfo(LogLevel.Debug, "FindBeaconingPrinters : local wifi is " + localSsid);
            }
            var wifiDevices = new List<SmartAppDeviceDataContract>();

            var wifiProvider = _deviceManager.DeviceDiscoveryService.GetRegisteredProvider(DeviceProviderId.WiFiAP);
            if (wifiProvider != null)
            {
                var done = false;

                void handler(object o, ProviderDiscoveryEventArgs args)
                {
                    if (args != null && args.Kind == DeviceDiscoveryEventKind.DiscoveryCompleted)
                    {
                        done = true;
                    }
                    else if (args?.Device != null && args.Device.WiFi.Mode == DeviceSsidChecker.WirelessMode.AccessPoint)
                    {
                        wifiDevices.Add(args.Device.AsSmartAppDeviceDataContract());
                    }
                }
                wifiProvider.DeviceDiscoveryEvent += handler;

                wifiProvider.StartSearch();

                var waitTime = 100;
                // Same limit of about 10 seconds as the network discovery, ending early when the
                // provider reports DiscoveryCompleted.
                while (!done && waitTime-- > 0)
                {
                    await Task.Delay(100);
                }

                wifiProvider.StopSearch();
                wifiProvider.DeviceDiscoveryEvent -= handler;

                if (checkCurrentWifi)
                {
                    foreach (var device in wifiDevices)
                    {
                        // Only set when an SSID was supplied. The SSIDs are compared
                        // case-insensitively.
                        device.Discovery.WiFi.Info.IsCurrentWifiNetwork = string.Equals(device.Discovery.WiFi.Ssid, localSsid, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            _logger?.LogExit("FindBeaconingPrinters");
            return wifiDevices;
        }

        public async Task<bool> FindBeaconingBlePrinters(List<SmartAppDeviceDataContract> beaconingPrintersList)
        {
            _logger?.LogEnter("FindBeaconingBlePrinters");

            var bleProvider = _deviceManager?.DeviceDiscoveryService?.GetRegisteredProvider(DeviceProviderId.BluetoothLe) as IBleProvider;
            // Also thrown when the provider is missing, so callers must handle
            // NotSupportedException rather than a false result.
            if (bleProvider == null || !await bleProvider.IsSupported())
            {
                //  NOTE: Device doesn't have bluetooth hardware (common with simulators).
                throw new NotSupportedException("BLE not supported");
            }

            // The query is deferred, so it is evaluated again each time it is used. Devices the
            // handler appends to beaconingPrintersList can join it if they have one of these two
            // setup types.
            var awc3NetworksList = beaconingPrintersList.Where(d => d.Discovery.WiFi.AwcType == DeviceSsidChecker.AwcVersion.Leto ||
                                                                    d.Discovery.WiFi.AwcType == DeviceSsidChecker.AwcVersion.Glo);

            bool foundAny = false;
            bool foundAllKnownSsids = false;
            var knownSsidsToFind = awc3NetworksList.Select(d => d.Discovery.WiFi.Ssid).ToList();

            void handler(object o, ProviderDiscoveryEventArgs args)
            {
                if (args.Kind == DeviceDiscoveryEventKind.DeviceFound)
                {
                    if (args.Device == null)
                    {
                        return;
                    }

                    // A beacon that carries an SSID is matched by exact, case-sensitive SSID.
                    // Otherwise it is matched when its Bluetooth device id, lowercased, contains
                    // the known BSSID with colons removed and lowercased.
                    var found = !string.IsNullOrEmpty(args.Device.WiFi.Ssid) ?
                        awc3NetworksList.FirstOrDefault(d => d.Discovery.WiFi.Ssid.Equals(args.Device.WiFi.Ssid)) :
                        awc3NetworksList.FirstOrDefault(d => d.Discovery.WiFi.Info?.BSSID != null && args.Device.Bluetooth.DeviceId.ToString().ToLower().Contains(d.Discovery.WiFi.Info.BSSID.Replace(":", "").ToLower()));

                    if (found != null)
                    {
                        foundAny = true;
                        _logger?.LogInfo(LogLevel.Debug, $"BLE beacon found {args.Device.Bluetooth.DeviceId} for {found.Discovery.WiFi.Ssid}", true);
                        found.Discovery.Bluetooth.DeviceId = args.Device.Bluetooth.DeviceId;
                        // Each SSID is removed only once a beacon matches it. When the list is
                        // empty the search ends early; an empty starting list never sets the flag,
                        // so that case runs for the full time.
                        knownSsidsToFind.Remove(found.Discovery.WiFi.Ssid);
                        if (knownSsidsToFind.Count == 0)
                        {
                            foundAllKnownSsids = true;
                        }
                    }
                    else
                    {
                        // Unmatched beacons are appended to the caller's list only if they carry
                        // some setup type, so the list passed in is changed as well as the
                        // returned flag.
                        if (args.Device.WiFi.AwcType != DeviceSsidChecker.AwcVersion.None)
                        {
                            beaconingPrintersList.Add(args.Device.AsSmartAppDeviceDataContract());
                            foundAny = true;
                        }
                    }
                }
            }

            try
            {
                // Beacons weaker than -60 are filtered. Preferred BSSIDs added below let the
                // provider ignore weak signals from devices other than the known printers.
                const int rssiLimit = -60;
                bleProvider.SetRssiLimit(rssiLimit);
                bleProvider.IgnoreUnnamed = true;
                bleProvider.IncludeNonWifiSetup = false;
                foreach (var awc3Network in awc3NetworksList)  //  Don't include BLE only printers (don't need is for 3.2 firmware validation checking
                {
                    // Add known printers in preferred filter list, to allow BLE discovery to ignore weak signals
                    bleProvider.AddPreferredBssid(awc3Network.Discovery.WiFi.Info.BSSID);
                }

                bleProvider.DeviceDiscoveryEvent += handler;

                // WaitForBeaconFromSpecifiedBssid: On the first attepmt, wait up to 20 seconds for a *preferred* signal.
                // If not found, restart search, wait additional 20 seconds and accept *any* signal (sort by RSSI after discovery)
                bleProvider.StartSearch();
                // Both deadlines are fixed before the loop, so the first phase lasts about 20
                // seconds and the whole search about 40 seconds, counted from StartSearch rather
                // than from any restart.
                var firstSearchEnd = DateTime.Now.AddSeconds(20);
                var searchEnd = DateTime.Now.AddSeconds(40);
                // The loop polls every 10 ms and exits at the 40-second mark, or earlier once
                // every known SSID has been matched to a beacon.
                while (DateTime.Now.CompareTo(searchEnd) < 0)
                {
                    await Task.Delay(10);

                    // Break early if all SSIDs have been accounted for
                    if (foundAllKnownSsids)
                    {
                        break;
                    }

                    // Handle preferred/fallback RSSI searches
                    if (DateTime.Now.CompareTo(firstSearchEnd) > 0)
                    {
                        bleProvider.StopSearch();
                        bleProvider.StartSearch();
                        firstSearchEnd = DateTime.MaxValue;
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogException("FindBeaconingBlePrinters", e);
            }
            finally
            {
                bleProvider.StopSearch();
                bleProvider.DeviceDiscoveryEvent -= handler;
            }

            _logger?.LogExit("FindBeaconingBlePrinters");
            return foundAny;
        }

        public bool IsInvalidIpAddress(string printerIpAddress)
        {
            //  Singular usecase of assumption that "192.168.223.1" is the AWC 2.0 ipaddress!
            if (string.IsNullOrEmpty(printerIpAddress) ||
                printerIpAddress == "192.168.223.1" ||
                printerIpAddress == "0.0.0.0" ||
                printerIpAddress.StartsWith("169.254.") ||
                (uint.TryParse(printerIpAddress.Split('.')[0], out var firstOctet) && firstOctet > 223u))
            {
                return true;
            }

            return false;
        }

        public bool IsInvalidUuid(string printerUuid)
        {
            // An empty string and the all-zero GUID text both count as invalid.
            if (!string.IsNullOrEmpty(printerUuid) && printerUuid != Guid.Empty.ToString())
            {
                return false;
            }
            return true;
        }

        private async void OnDeviceFound(object sender, DeviceDiscoveryServicesEventArgs args)
        {
            if (args.Kind != DeviceDiscoveryServicesEventKind.DeviceFound) { return; }

            if (args.Device == null) { return; }

            //  Ignoring/not adding phone-as-a-printer (PhasAPrinter) device to the cache 
            var discoveredDevice = args.Device.AsSmartAppDeviceDataContract();
            // Devices with neither a network nor a USB connection are dropped, unless they
            // broadcast a setup access point.
            if (!discoveredDevice.IsNetworkConnected && !discoveredDevice.IsUsbConnected && discoveredDevice.Discovery.WiFi.Mode !=
                                                                                DeviceSsidChecker.WirelessMode.AccessPoint)
            {
                //  Don't track non network discovered printers!
                return;
            }

            //get mac address/ip address based on connection.
            var deviceAddress = discoveredDevice.IsNetworkConnected
                                        ? discoveredDevice.Discovery.Network.Address
                                        : discoveredDevice.Discovery.Usb.Address;

            // Devices whose product characteristics cannot be retrieved are never added to the
            // list.
            var charsRetrieved = await _deviceManager.GetProductCharacteristics(discoveredDevice, discoveredDevice.ModelName);
            if (!charsRetrieved)
            {
                _logger?.LogInfo(LogLevel.Debug, "** ignoring discoveredDevice " + discoveredDevice?.ToString());
                return;  //  Ignore discovering printers by the above address
            }

            _logger?.LogInfo(LogLevel.Debug, $"OnDeviceFound ip:{deviceAddress}  model:{args.Device.ModelName} isOnline:{args.Device.IsOnline}");

            try
            {
                // Adds a device only once; the existing check compares stored entries with the
                // discovered device.
                if (_deviceList.FirstOrDefault(d => d.Equals(discoveredDevice)) == null)
                {
                    _logger?.LogInfo(LogLevel.Debug, "OnDeviceFound Posting " + deviceAddress + " " + args.Device.ModelName);
                    _deviceList.Add(discoveredDevice);
                }
            }
            catch (InvalidOperationException exInstance)
            {
                // This is to preexist a problem where the lambda expression in the try block
                // occasionally fails due to a collection modified error, even though the code
                // is single-threaded. Sporadic reports in Xamarin forums indicate this may be
                // a JIT compiler bug...I've not seen a fix yet and simply ignore since the
                // same result will occur again soon.
                _logger?.LogException("OnDeviceFound caught exception", exInstance);
                return;
            }
        }

        /// <summary>
        /// Helper for inline validation of security key e.g. for WEP, 5 chars are `ascii`
        /// 
        /// Will also handle for future devices e.g. WiFi Plus key-size verification
        /// </summary>
        private bool IsAscii(string s)
        {
            // UTF-8 uses one byte per character only for ASCII, so any other character makes the
            // byte count larger than the length.
            int byteCount = System.Text.Encoding.UTF8.GetByteCount(s);
            return byteCount == s.Length;

            /*  ref
                https://stackoverflow.com/a/3627133
                https://msdn.microsoft.com/en-us/library/system.text.encoding.getbytecount(v=vs.110).aspx
            */
        }

        /// <summary>
        /// Helper for inline validation of security key e.g. for WPA, 64 chars are `hex`
        /// 
        /// Will also handle for future devices e.g. WiFi Plus key-size verification
        /// </summary>
        public bool IsHex(string test)
        {
            // Requires at least one hex digit and nothing else across the whole string; an empty
            // string fails.
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");

            /*  ref
                https://stackoverflow.com/a/2668193
                https://stackoverflow.com/a/25137183
            */
        }
    }
}
