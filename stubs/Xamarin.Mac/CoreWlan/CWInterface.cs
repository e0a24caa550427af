// Stand-in for macOS CoreWlan: a Wi-Fi interface. The machine has one, "en0", always powered and attached; the
// networks in its range come from CoreWlan/WifiNetworks.json in the program folder (none when it is missing), and it
// starts joined to the one marked current there. Joining needs the password the file gives the network (any for an
// open one) and changes what every CWInterface for "en0" reports; the scan cache starts with the whole range, as
// after the system's own background scan.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Foundation;

namespace CoreWlan
{
    public class CWInterface : NSObject
    {
        private const string StandInInterfaceName = "en0";
        private const string StandInHardwareAddress = "8c:85:90:3e:51:7a";
        private const string ErrorDomain = "com.apple.coreWLAN.error";
        // kCWInvalidParameterErr, for a network that is not in range or an interface that does not exist
        private const int InvalidParameterError = -3900;
        // kCWTimeoutErr, what joining reports when the network refuses the password
        private const int TimeoutError = -3905;

        private static readonly object _lock = new object();
        private static readonly List<CWNetwork> _networksInRange = new List<CWNetwork>();
        private static readonly Dictionary<string, string> _passwordsByBssid = new Dictionary<string, string>();
        private static CWNetwork _currentNetwork;
        private static List<CWNetwork> _cachedScanResults;

        private readonly string _interfaceName;

        static CWInterface()
        {
            ReadNetworks(Path.Combine(AppContext.BaseDirectory, "CoreWlan", "WifiNetworks.json"));
            _cachedScanResults = new List<CWNetwork>(_networksInRange);
        }

        public CWInterface(string name)
        {
            _interfaceName = name;
        }

        /// <summary>The default Wi-Fi interface.</summary>
        public static CWInterface MainInterface => new CWInterface(StandInInterfaceName);

        /// <summary>The names of the machine's Wi-Fi interfaces.</summary>
        public static string[] InterfaceNames => new[] { StandInInterfaceName };

        public string InterfaceName => _interfaceName;

        public string HardwareAddress => Exists ? StandInHardwareAddress : null;

        public bool PowerOn => Exists;

        public bool DeviceAttached => Exists;

        public CWConfiguration Configuration => Exists ? new CWConfiguration() : null;

        /// <summary>The SSID of the network joined; null when there is none.</summary>
        public string Ssid
        {
            get
            {
                lock (_lock)
                {
                    return Exists ? _currentNetwork?.Ssid : null;
                }
            }
        }

        /// <summary>The security of the network joined; Unknown when there is none.</summary>
        public CWSecurity Security
        {
            get
            {
                lock (_lock)
                {
                    return Exists && _currentNetwork != null ? _currentNetwork.Security : CWSecurity.Unknown;
                }
            }
        }

        /// <summary>The networks the last scans found.</summary>
        public CWNetwork[] CachedScanResults
        {
            get
            {
                lock (_lock)
                {
                    return Exists ? _cachedScanResults.ToArray() : null;
                }
            }
        }

        private bool Exists => _interfaceName == StandInInterfaceName;

        /// <summary>
        /// Scans for the networks named ssid (all networks when ssid is null). A scan for all networks replaces the
        /// scan cache; a scan for one name updates its entries.
        /// </summary>
        public CWNetwork[] ScanForNetworksWithSsid(NSData ssid, out NSError error)
        {
            if (!Exists)
            {
                error = new NSError(new NSString(ErrorDomain), InvalidParameterError);
                return null;
            }

            var name = ssid == null ? null : Encoding.UTF8.GetString(ssid.ToArray());
            lock (_lock)
            {
                var found = _networksInRange.Where(n => name == null || n.Ssid == name).ToList();
                if (name == null)
                {
                    _cachedScanResults = new List<CWNetwork>(found);
                }
                else
                {
                    _cachedScanResults.RemoveAll(cached => found.Any(n => n.Bssid == cached.Bssid));
                    _cachedScanResults.AddRange(found);
                }
                error = null;
                return found.ToArray();
            }
        }

        /// <summary>
        /// As ScanForNetworksWithSsid(ssid, out error); no network in range hides its name, so includeHidden
        /// changes nothing.
        /// </summary>
        public CWNetwork[] ScanForNetworksWithSsid(NSData ssid, bool includeHidden, out NSError error)
        {
            return ScanForNetworksWithSsid(ssid, out error);
        }

        /// <summary>
        /// Joins the network (identified by its BSSID) with the password; on success it becomes the network the
        /// interface reports.
        /// </summary>
        public bool AssociateToNetwork(CWNetwork network, string password, out NSError error)
        {
            lock (_lock)
            {
                var inRange = Exists && network != null ? _networksInRange.FirstOrDefault(n => n.Bssid == network.Bssid) : null;
                if (inRange == null)
                {
                    error = new NSError(new NSString(ErrorDomain), InvalidParameterError);
                    return false;
                }
                if (inRange.Security != CWSecurity.None && _passwordsByBssid[inRange.Bssid] != password)
                {
                    error = new NSError(new NSString(ErrorDomain), TimeoutError);
                    return false;
                }
                _currentNetwork = inRange;
                error = null;
                return true;
            }
        }

        /// <summary>
        /// Leaves the network joined, if any.
        /// </summary>
        public void Disassociate()
        {
            lock (_lock)
            {
                if (Exists)
                {
                    _currentNetwork = null;
                }
            }
        }

        private static void ReadNetworks(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var entry in document.RootElement.EnumerateArray())
                {
                    var channel = new CWChannel(
                        entry.GetProperty("channel").GetInt32(),
                        Enum.Parse<CWChannelBand>(entry.GetProperty("band").GetString()));
                    var network = new CWNetwork(
                        entry.GetProperty("ssid").GetString(),
                        entry.GetProperty("bssid").GetString(),
                        entry.TryGetProperty("ibss", out var ibss) && ibss.GetBoolean(),
                        channel,
                        entry.GetProperty("rssi").GetInt32(),
                        Enum.Parse<CWSecurity>(entry.GetProperty("security").GetString()));
                    _networksInRange.Add(network);
                    _passwordsByBssid[network.Bssid] = entry.TryGetProperty("password", out var password) ? password.GetString() : null;
                    if (entry.TryGetProperty("current", out var current) && current.GetBoolean())
                    {
                        _currentNetwork = network;
                    }
                }
            }
        }
    }
}
