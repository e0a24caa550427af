/*
 * Wraps macOS CoreWLAN so the app can list nearby Wi-Fi networks, report which Ethernet and Wi-Fi
 * connections are up, and join or leave a network. The main CoreWLAN interface and the time of the
 * last active scan are static, so every instance shares them. Each instance also keeps its own
 * list of Wi-Fi interfaces, built once in the constructor. Scans are either fresh or served from
 * the cache, split by band and merged by CollapseDualBands. Both ConnectAsync overloads and
 * DisconnectAsync end in the string-based ConnectAsync. GetNetworkKeyAndType must run before
 * CurrentNetworkKey and CurrentNetworkType hold values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using CoreWlan;
using Foundation;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Logger;


namespace IXVEVO.Jarvis.SysUtils
{
    public class WifiAdapter : IWifiAdapter
    {
        // https://stackoverflow.com/questions/50356556/cwinterface-gets-returns-null-on-security-info-while-calling-from-mac-app
        // MainInterface - Avoid using this, see: https://developer.apple.com/documentation/corewlan
        // However to enumerate Wifi interfaces we need to fetch the InterfaceNames list and instantiate respective interface
        private static CWInterface _mainInterface = null;
        /// <summary>
        /// Local time of the last active scan, used for the 30-second staleness test. It is set
        /// when the type loads and reset by the constructor that first fills _mainInterface.
        /// </summary>
        private static DateTime _lastScanTime = DateTime.Now.ToLocalTime();

        public ILogHelper Logger { get; set; }

        /// <summary>
        /// Holds the first Wi-Fi entry found by GetNetworkKeyAndType.
        /// </summary>
        private INetworkInfo _network;
        /// <summary>
        /// True when GetConnectedProfiles returned more than one entry, for example an Ethernet
        /// link plus a Wi-Fi link.
        /// </summary>
        private bool _dualActiveNetworks = false; 
        /// <summary>
        /// The list from the last successful GetNetworkKeyAndType. It is null until that method
        /// first succeeds.
        /// </summary>
        private List<INetworkInfo> _currentNetworks = null;

        public event CurrentNetworkChangedHandler CurrentNetworkChangedEvent;

        public bool IsDualNetwork { get { return _dualActiveNetworks; } }

        private string _networkKey = string.Empty;
        /// <summary>
        /// Holds the SSID for Wi-Fi or the adapter description for Ethernet. It stays empty before
        /// GetNetworkKeyAndType runs or when nothing is connected, and in that case the getter logs
        /// an error but still returns the empty string.
        /// </summary>
        public string CurrentNetworkKey
        {
            get
            {
                if (string.IsNullOrEmpty(_networkKey))
                {
                    Logger?.LogError("Call GetNetworkKeyAndType before using this");
                }

                return _networkKey;

            }
        }

        private string _networkType = string.Empty;
        /// <summary>
        /// Holds "Wifi" or "Ethernet" as set by GetNetworkKeyAndType, and is empty under the same
        /// conditions as CurrentNetworkKey.
        /// </summary>
        public string CurrentNetworkType
        {
            get
            {
                if (string.IsNullOrEmpty(_networkType))
                {
                    Logger?.LogError("Call GetNetworkKeyAndType before using this");
                }

                return _networkType;
            }
        }
        
        /// <summary>
        /// A fresh scan runs when the main interface changed and okIfDifferent is false, or when
        /// the last scan is older than 30 seconds. Otherwise the interface's cached results are
        /// used. For example, a call 10 s after a scan on the same interface reads the cache, while
        /// one 45 s later rescans. Exceptions are logged, and whatever was gathered before them is
        /// still merged and returned. The task completes synchronously.
        /// </summary>
        public Task<List<IWifiNetworkInfo>> GetAvailableNetworksAsync(string ssid, bool okIfDifferent = false)
        {
            Logger?.LogEnter();
            List<IWifiNetworkInfo> networkList = new List<IWifiNetworkInfo>();
            List<IWifiNetworkInfo> networkList5 = new List<IWifiNetworkInfo>();

            try
            {
                bool interfaceChanged;
                // If either hardware address is null, the interface counts as changed. That forces
                // _mainInterface to refresh and, unless okIfDifferent is set, a new scan.
                if (_mainInterface.HardwareAddress != null && CWInterface.MainInterface.HardwareAddress != null)
                {
                    interfaceChanged = !_mainInterface.HardwareAddress.Equals(CWInterface.MainInterface.HardwareAddress);
                }
                else
                {
                    interfaceChanged = true;
                }

                var timeSinceLastScan = DateTime.Now.ToLocalTime() - _lastScanTime;
                // The test is strictly greater than, so a scan exactly 30 seconds old still counts
                // as fresh.
                var isScanStale = timeSinceLastScan > new TimeSpan(0, 0, 30);

                // The refresh comes before the scan decision. That way both the scan and the cache
                // read use the current main interface, even when okIfDifferent suppresses the
                // scan.
                if (interfaceChanged)
                {
                    _mainInterface = CWInterface.MainInterface;
                }

                if ((interfaceChanged && !okIfDifferent) || isScanStale)
                {
                    // force to active scan if OsVersion is 10.13XX = High Sierra
                    var versionParts = NSProcessInfo.ProcessInfo.OperatingSystemVersion.ToString().Split(".");
                    int major = int.Parse(versionParts[0]);
                    int minor = int.Parse(versionParts[1]);

                    NSError error;
                    // The 10.13 branch uses the overload with the extra true argument, and every
                    // other version uses the two-argument scan. A null SSID means the scan is not
                    // filtered by name.
                    var list = major == 10 && minor == 13 ? new List<CWNetwork>(_mainInterface.ScanForNetworksWithSsid(null, true, out error)) :
                        new List<CWNetwork>(_mainInterface.ScanForNetworksWithSsid(null, out error));

                    // The timestamp is updated only after the scan returns, so a scan that throws
                    // keeps the old time and the next call scans again.
                    _lastScanTime = DateTime.Now.ToLocalTime();

                    if (list != null)
                    {
                        foreach (var cwNetwork in list)
                        {
                            // Any band other than 2.4 GHz goes into the second list, flagged
                            // Is5GhzSupported.
                            if (cwNetwork.WlanChannel.ChannelBand == CWChannelBand.Band2GHz)
                                networkList.Add(new WifiNetworkInfo(cwNetwork));
                            else
                                networkList5.Add(new WifiNetworkInfo(cwNetwork) { Is5GhzSupported = true });
                        }
                    }
                }
                else
                {
                    // This path classifies networks the same way but does not scan, so
                    // _lastScanTime is left unchanged.
                    if (_mainInterface.CachedScanResults != null)
                    {
                        foreach (var cwNetwork in _mainInterface.CachedScanResults)
                        {
                            if (cwNetwork.WlanChannel.ChannelBand == CWChannelBand.Band2GHz)
                                networkList.Add(new WifiNetworkInfo(cwNetwork));
                            else
                                networkList5.Add(new WifiNetworkInfo(cwNetwork) { Is5GhzSupported = true });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger?.LogException("GetAvailableNetworksAsync", e);
            }

            // The 5 GHz list goes first, so a merged SSID keeps its 5 GHz record and 5 GHz entries
            // come before 2.4 GHz ones in the result.
            var retList = CollapseDualBands(networkList5, networkList, ssid);
            
            Logger?.LogExit();
            return Task.FromResult(retList);
        }

        /// <summary>
        /// Reads CWInterface.MainInterface fresh instead of the shared _mainInterface. With no main
        /// interface it returns an empty string and never calls the callback. Otherwise the
        /// callback receives the mapped security type before the SSID is returned.
        /// </summary>
        public string GetWifiConnectedSSID(Action<IXVEVO.Jarvis.Definitions.WifiEncryptionType> setMappedEncryptionType)
        {
            var ssid = "";
            var mi = CWInterface.MainInterface;
            if (mi != null)
            {
                ssid = mi.Ssid;
                setMappedEncryptionType(GetMappedEncryptionType(mi.Security));
            }

            return ssid;
        }

        /// <summary>
        /// Holds one CWInterface per name from CWInterface.InterfaceNames, captured once in the
        /// constructor and never refreshed. GetWifiInterfaces returns this same list instance, so
        /// changes a caller makes to it affect this adapter.
        /// </summary>
        private List<CWInterface> _interfacesList = new List<CWInterface>();

        /// <summary>
        /// Return a list of Wifi inferfaces installed on Current HW machine.
        /// </summary>
        /// <returns></returns>
        public List<CWInterface> GetWifiInterfaces()
        {
            return _interfacesList;
        }

        /// <summary>
        /// Only the first construction sets the shared main interface and scan time. Every instance
        /// builds its own interface list.
        /// </summary>
        public WifiAdapter()
        {
            if (_mainInterface == null)
            {
                _mainInterface = CWInterface.MainInterface;
                _lastScanTime = DateTime.Now.ToLocalTime();
            }

            // https://stackoverflow.com/questions/50356556/cwinterface-gets-returns-null-on-security-info-while-calling-from-mac-app
            // MainInterface - Avoid using this, see: https://developer.apple.com/documentation/corewlan
            // However to enumerate Wifi interfaces we need to fetch the InterfaceNames list and instantiate respective interface
            string[] interfaceNames = CWInterface.InterfaceNames;
            if (interfaceNames != null && interfaceNames.Any())
            {
                // Each name creates a new CWInterface; a null or empty name array leaves the list
                // empty.
                foreach (var interfaceName in new List<string>(interfaceNames))
                {
                    _interfacesList.Add(new CWInterface(interfaceName));
                }
            }
        }

        /// <summary>
        /// Walks every .NET network interface and looks up NetworkUtils info by its Description. It
        /// returns the first one that has info and whose description matches no Wi-Fi interface
        /// name in _interfacesList, or null if none qualifies.
        /// </summary>
        public NetworkUtils.NetInterfaceInfo GetEthernetConnectionInfo()
        {
            foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
            {
                var adapterId = iface.Description;
                var netIfaceInfo = NetworkUtils.GetNetInterfaceInfo(adapterId);
                if (netIfaceInfo !=  null)
                {
                    var match = _interfacesList.Find(cf =>
                    {
                        return (!string.IsNullOrEmpty(cf.InterfaceName)) && cf.InterfaceName.Equals(adapterId);
                    });

                    if (match == null)
                        return netIfaceInfo;
                }
            }

            return null;
        }

        public Task<List<INetworkInfo>> GetConnectedProfiles()
        {
            var connected = new List<INetworkInfo>();

            if (GetEthernetConnectionInfo() != null)
            {
                // Repeats the same filter as GetEthernetConnectionInfo to get the adapter's
                // description for NetworkIdGuid, because that method returns the info object
                // rather than the name.
                var info = new NetworkInfo() { IsWifi = false, IsConnected = true, NetworkIdGuid = NetworkInterface.GetAllNetworkInterfaces().Select(i => i.Description).FirstOrDefault(d => NetworkUtils.GetNetInterfaceInfo(d) != null && !_interfacesList.Any(cf => !string.IsNullOrEmpty(cf.InterfaceName) && cf.InterfaceName.Equals(d))) };

                Logger?.LogInfo(LogLevel.INFO, "Found an ethernet connection.");
                connected.Add(info);
            }

            // Only the first interface in _interfacesList is checked for a Wi-Fi connection.
            if (_interfacesList.Count > 0)
            {
                // Get default Wifi interface
                var defaultWifiInterface = CWInterface.MainInterface;

                // A null Configuration is treated as no usable Wi-Fi, so no Wi-Fi entry is added.
                if (_interfacesList[0].Configuration != null)
                {
                    var profile = _interfacesList[0];
                    var networkInfo = new NetworkInfo() { IsWifi = true, Ssid = profile.Ssid, NetworkIdGuid = profile.Description, EncryptionType = GetMappedEncryptionType(profile.Security) };

                    if (!string.IsNullOrEmpty(profile.Ssid))
                    {
                        // On a match, NetworkIdGuid is replaced by the interface name, overriding
                        // the Description set above. Only matched entries are added to the list as
                        // connected.
                        var match = _interfacesList.Find(cf =>
                        {
                            return (!string.IsNullOrEmpty(cf.Ssid)) && cf.Ssid.Equals(profile.Ssid);
                        });


                        if (match != null)
                        {
                            networkInfo.IsConnected = true;
                            networkInfo.NetworkIdGuid = match.InterfaceName;

                            Logger?.LogInfo(LogLevel.INFO, "Found a wifi connection: " + profile.Ssid);
                            connected.Add(networkInfo);
                        }
                    }
                    else
                    {
                        Logger?.LogInfo(LogLevel.INFO, "profile.Ssid is NULL or empty.");
                    }
                }
                else
                {
                    Logger?.LogInfo(LogLevel.INFO, "_interfacesList[0].Configuration is NULL.");
                }
            }
            


            // Any Ethernet entry comes before the Wi-Fi entry. GetNetworkKeyAndType relies on this
            // order so that Wi-Fi wins.
            return Task.FromResult(connected);
        }

        /// <summary>
        /// Looks for the SSID in the cached scan first and falls back to a scan targeted at that
        /// SSID, then associates. A missing adapter gives AdapterNotFound, an SSID not found gives
        /// AccessPointDisabled, a failed association gives NotSuccess, and a successful one gives
        /// Success. The shared _mainInterface is used as is and is not refreshed.
        /// </summary>
        public Task<WifiConnectResult> ConnectAsync(string ssid, string key = null)
        {
            Logger?.LogEnter("ConnectAsync to " + ssid);
            WifiConnectResult result = WifiConnectResult.NotSet;

            if (_mainInterface != null)
            {
                // initialize scan cache.
                List<CWNetwork> networkList = new List<CWNetwork>();

                if (_mainInterface.CachedScanResults != null && _mainInterface.CachedScanResults.Any())
                    networkList.AddRange(_mainInterface.CachedScanResults);

                // SSIDs are compared with exact, case-sensitive Equals.
                var wapProfile = networkList.Find(network =>
                {
                    return (!string.IsNullOrEmpty(network.Ssid)) && network.Ssid.Equals(ssid);
                });

                if (wapProfile == null)
                {
                    Logger?.LogInfo(LogLevel.INFO, "ConnectAsync, " + ssid + " not found in the cache.");
                    try
                    {
                        // try again...
                        NSError error;
                        // Any exception from the targeted scan is logged and leaves wapProfile
                        // null, which leads to AccessPointDisabled.
                        networkList = new List<CWNetwork>(_mainInterface.ScanForNetworksWithSsid((NSData)ssid, out error));

                        wapProfile = networkList.Find(network =>
                        {
                            return (!string.IsNullOrEmpty(network.Ssid)) && network.Ssid.Equals(ssid);
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger?.LogException("ConnectAsync: ScanForNetworksWithSsid ", ex);
                    }
                }

                if (wapProfile != null)
                {
                    NSError error;
                    // A null key is passed as an empty string.
                    if (_mainInterface.AssociateToNetwork(wapProfile, (key ?? ""), out error))
                    {
                        Logger?.LogInfo(LogLevel.INFO, "ConnectAsync successfully associated to " + ssid + ".");
                        result = WifiConnectResult.Success;
                    }
                    else
                    {
                        Logger?.LogError("ConnectAsync failed to associate to " + ssid + ". " + error?.ToString());
                        result = WifiConnectResult.NotSuccess;
                    }
                }
                else
                {
                    Logger?.LogError("ConnectAsync failed to find " + ssid + " in the Scan profiles");
                    result = WifiConnectResult.AccessPointDisabled;
                }
            }
            else
            {
                result = WifiConnectResult.AdapterNotFound;
            }

            Logger?.LogExit("ConnectAsync to " + ssid);
            return Task.FromResult(result);
        }

        /// <summary>
        /// A null profile returns AccessPointDisabled without touching the adapter. Otherwise only
        /// the profile's SSID and the key are passed to the string overload.
        /// </summary>
        public async Task<WifiConnectResult> ConnectAsync(IWifiNetworkInfo connectToProfile, bool okIfDifferent = false, string key = null)
        {
            Logger?.LogEnter("ConnectAsync to " + connectToProfile?.SSID);
            WifiConnectResult result = WifiConnectResult.NotSet;

            if (connectToProfile != null)
            {
                result = await ConnectAsync(connectToProfile.SSID, key);
            }
            else
            {
                result = WifiConnectResult.AccessPointDisabled;
            }

            Logger?.LogExit("ConnectAsync to " + connectToProfile?.SSID);
            return result;
        }

        /// <summary>
        /// Disassociates the shared interface, waits, and reconnects only if reConnectToSsid is
        /// non-empty. Without a reconnect target, the result stays NotSet even though the
        /// disconnect happened.
        /// </summary>
        public async Task<WifiConnectResult> DisconnectAsync(string disconnectFromSsid, string reConnectToSsid, string securityKey = null)
        {
            Logger?.LogEnter();
            WifiConnectResult result = WifiConnectResult.NotSet;

            if (_mainInterface != null)
            {
                _mainInterface.Disassociate();

                // give it a sec to transition down before trying to reconnect
                await Task.Delay(100); 

                if (!string.IsNullOrEmpty(reConnectToSsid))
                {
                    result = await ConnectAsync(reConnectToSsid, securityKey);
                }
            }
            else
            {
                result = WifiConnectResult.AdapterNotFound;
            }


            Logger?.LogExit();
            return result; 
        }

        /// <summary>
        /// list1 holds 5 GHz entries and list2 holds 2.4 GHz entries. For each list1 entry, the
        /// first list2 entry with the same SSID is removed and the list1 entry is flagged
        /// dual-band. Example: list1 [A,B] and list2 [A,C] give A flagged, list2 [C] and result
        /// [A,B,C]. Both input lists and their entries are modified in place.
        /// </summary>
        private List<IWifiNetworkInfo> CollapseDualBands(List<IWifiNetworkInfo> list1, List<IWifiNetworkInfo> list2, string ssid)
        {
            var resultList = new List<IWifiNetworkInfo>();

            foreach (var network in list1)
            {
                var match = list2.Find(network2 =>
                {
                    return (!string.IsNullOrEmpty(network2.SSID)) && network2.SSID.Equals(network.SSID);
                });

                if (match != null)
                {
                    network.IsDualBandNetwork = true;
                    list2.Remove(match);
                }
            }

            // foundIt ensures at most one entry is marked current, and list1 entries are checked
            // first. A null ssid never matches, because Equals(null) is false.
            bool foundIt = false;
            foreach (var network in list1)
            {
                if (!foundIt && !string.IsNullOrEmpty(network.SSID) && network.SSID.Equals(ssid))
                {
                    foundIt = true;
                    network.IsCurrentWifiNetwork = true;
                }

                resultList.Add(network);
            }

            foreach (var network in list2)
            {
                if (!foundIt && !string.IsNullOrEmpty(network.SSID) && network.SSID.Equals(ssid))
                {
                    foundIt = true;
                    network.IsCurrentWifiNetwork = true;
                }

                resultList.Add(network);
            }

            return resultList;
        }

        /// <summary>
        /// Maps a CoreWLAN security mode to the app's enum. DynamicWep is grouped with WPA2
        /// Enterprise, and both mixed modes fold into their WPA counterparts. Any value without a
        /// case here returns NotSet.
        /// </summary>
        public static WifiEncryptionType GetMappedEncryptionType(CWSecurity nativeSecurityMode)
        {
            WifiEncryptionType wifiEncryptionType = WifiEncryptionType.NotSet;

            switch (nativeSecurityMode)
            {
                case CWSecurity.None:
                    {
                        wifiEncryptionType = WifiEncryptionType.NoEncryption;
                        break;
                    }
                case CWSecurity.Wep:
                    {
                        wifiEncryptionType = WifiEncryptionType.WEP;
                        break;
                    }

                case CWSecurity.WpaPersonal:
                case CWSecurity.WpaPersonalMixed:
                    {
                        wifiEncryptionType = WifiEncryptionType.WPA_PSK;
                        break;
                    }

                case CWSecurity.Wpa2Personal:
                    {
                        wifiEncryptionType = WifiEncryptionType.WPA2_PSK;
                        break;
                    }

                case CWSecurity.DynamicWep:
                case CWSecurity.Wpa2Enterprise:
                    {
                        wifiEncryptionType = WifiEncryptionType.WPA2_Enterprise;
                        break;
                    }
                case CWSecurity.WpaEnterprise:
                case CWSecurity.WpaEnterpriseMixed:
                    {
                        wifiEncryptionType = WifiEncryptionType.WPA_Enterprise;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return wifiEncryptionType;
        }

        public void RegisterForNetworkChanges()
        {
            // Not implemented on Mac platform
            return;
        }

        public void UnregisterForNetworkChanges()
        {
            // Not implemented on Mac platform
            return;
        }

        /// <summary>
        /// Fetches the connected profiles, stores them and sets the dual flag. Ethernet entries set
        /// the key to NetworkIdGuid and the loop continues, while the first Wi-Fi entry overrides
        /// them and stops it. For example, [Ethernet, Wifi "Home"] gives key "Home", type "Wifi"
        /// and dual true. An empty list clears key and type. On an exception the old values are
        /// kept and logged.
        /// </summary>
        public async Task<List<INetworkInfo>> GetNetworkKeyAndType()
        {

            Logger?.LogEnter($"|Thr:{System.Environment.CurrentManagedThreadId}|");
            // The same start tick count goes to both LogTiming calls.
            var starttime = DateTime.Now.Ticks;
            Logger?.LogTiming("GetNetworkKeyAndType: started at:", starttime);


            try
            {
                _currentNetworks = await GetConnectedProfiles();
                if (_currentNetworks.Count > 0)
                {
                    if (_currentNetworks.Count > 1)
                    {
                        _dualActiveNetworks = true;
                    }
                    else
                    {
                        _dualActiveNetworks = false;
                    }

                    Logger?.LogInfo(LogLevel.INFO, $"GetConnectedProfiles : returned {_currentNetworks.Count}, setting dualActiveNetworks={_dualActiveNetworks}");

                    foreach(var net in _currentNetworks)
                    {
                        if (net.IsWifi)
                        {
                            _network = net;
                            _networkKey = net.Ssid;
                            _networkType = "Wifi";
                            break;
                        }
                        else
                        {
                            _networkKey = net.NetworkIdGuid;
                            _networkType = "Ethernet";
                        }
                    }
                    
                }
                else
                {
                    _dualActiveNetworks = false;
                    _networkKey = string.Empty;
                    _networkType = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger?.LogException("", ex);
            }

            Logger?.LogTiming("GetNetworkKeyAndType: done at:", starttime);
            Logger?.LogExit($"returning {_networkKey} and type:{_networkType}");

            // Returns the list stored in the field, which is null if no call has yet succeeded.
            return _currentNetworks;
        }
    }

    /// <summary>
    /// A plain data holder for one scanned network. Is5GhzSupported, IsCurrentWifiNetwork and
    /// IsDualBandNetwork default to false and are set by WifiAdapter.
    /// </summary>
    public class WifiNetworkInfo : IWifiNetworkInfo
    {
        public string SSID { get; set; }

        public string BSSID { get; set; }

        public WifiCommunicationMode CommunicationMode { get; set; }

        public ulong Channel { get; set; }

        public WifiSignalStrength SignalStrength { get; set; }

        public int DbmSignalStrength { get; set; }

        public WifiCompatibility Compatibility { get; set; }

        public WifiEncryptionType EncryptionType { get; set; }

        public bool Is5GhzSupported { get; set; }
        public bool IsCurrentWifiNetwork { get; set; }

        public bool IsDualBandNetwork { get; set; }

        /// <summary>
        /// DbmSignalStrength and the three flags keep their defaults here.
        /// </summary>
        public WifiNetworkInfo(string ssid, string bssid, WifiCommunicationMode mode, UInt64 channel, WifiSignalStrength signal, WifiCompatibility compatibility, WifiEncryptionType encryption)
        {
            SSID = ssid;
            BSSID = bssid;
            CommunicationMode = mode;
            Channel = channel;
            SignalStrength = signal;
            Compatibility = compatibility;
            EncryptionType = encryption;
        }

        /// <summary>
        /// Ibss maps to AdHoc, the RSSI is bucketed into SignalStrength, and Compatibility stays
        /// NotSet. DbmSignalStrength is not set and remains 0.
        /// </summary>
        public WifiNetworkInfo(CWNetwork cwNetwork)
        {
            SSID = cwNetwork.Ssid;
            BSSID = cwNetwork.Bssid;

            CommunicationMode = (cwNetwork.Ibss) ? WifiCommunicationMode.AdHoc : WifiCommunicationMode.AccessPoint; 
            Channel = (ulong)cwNetwork.WlanChannel.ChannelNumber;
            SignalStrength = GetSignalStrength(cwNetwork.RssiValue);
            Compatibility = WifiCompatibility.NotSet;

            // The security mode's UInt32Value is cast directly to CWSecurity before mapping.
            CWSecurity nativeSecurityMode = (CWSecurity)cwNetwork.SecurityMode.UInt32Value;

            EncryptionType = WifiAdapter.GetMappedEncryptionType(nativeSecurityMode);
        }

        /// <summary>
        /// The ranges are: -30 and up is Excellent, -67 to -31 is VeryGood, -70 to -68 is Good, -80
        /// to -71 is Low, -90 to -81 is VeryLow, and below -90 is NoSignal. For example, -75 falls
        /// through to Low.
        /// </summary>
        private static WifiSignalStrength GetSignalStrength(nint rssi)
        {
            if (rssi >= -30)
            {
                return WifiSignalStrength.Excellent;
            }
            else if (rssi >= -67)
            {
                return WifiSignalStrength.VeryGood;
            }
            else if (rssi >= -70)
            {
                return WifiSignalStrength.Good;
            }
            else if (rssi >= -80)
            {
                return WifiSignalStrength.Low;
            }
            else if (rssi >= -90)
            {
                return WifiSignalStrength.VeryLow;
            }

            return WifiSignalStrength.NoSignal;
        }
    }
}
