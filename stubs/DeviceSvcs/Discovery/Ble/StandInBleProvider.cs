// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Bluetooth LE provider over the beacons of the stand-in printers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.Discovery.Ble
{
    public class StandInBleProvider : StandInDiscoveryProvider, IBleProvider
    {
        private readonly object _lock = new object();
        private readonly HashSet<string> _preferredBssids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int _rssiLimit = int.MinValue;

        public StandInBleProvider(StandInDeviceManager deviceManager)
            : base(deviceManager, DeviceProviderId.BluetoothLe)
        {
            IncludeNonWifiSetup = true;
        }

        public bool IgnoreUnnamed { get; set; }

        public bool IncludeNonWifiSetup { get; set; }

        /// <summary>
        /// The stand-in computer has a Bluetooth radio.
        /// </summary>
        public Task<bool> IsSupported()
        {
            return Task.FromResult(true);
        }

        public void SetRssiLimit(int rssiLimit)
        {
            lock (_lock)
            {
                _rssiLimit = rssiLimit;
            }
        }

        public void AddPreferredBssid(string bssid)
        {
            if (string.IsNullOrEmpty(bssid))
            {
                return;
            }
            lock (_lock)
            {
                _preferredBssids.Add(Normalize(bssid));
            }
        }

        public void Shutdown()
        {
            StopSearch();
        }

        protected override bool Accepts(StandInPrinter printer)
        {
            var setup = printer.WiFi;
            if (IgnoreUnnamed && string.IsNullOrEmpty(setup.BeaconName))
            {
                return false;
            }
            if (!IncludeNonWifiSetup && setup.Mode != DeviceSsidChecker.WirelessMode.AccessPoint)
            {
                return false;
            }
            lock (_lock)
            {
                var preferred = !string.IsNullOrEmpty(setup.Bssid) && _preferredBssids.Contains(Normalize(setup.Bssid));
                return preferred || setup.Rssi >= _rssiLimit;
            }
        }

        private static string Normalize(string bssid)
        {
            return bssid.Replace(":", string.Empty).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
