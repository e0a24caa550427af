// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): watches the stand-in printers once a
// second while started; a printer that comes on a connection (network, USB, setup network) is Added, one that leaves
// them all Removed, one that changes them Changed.
using System;
using System.Collections.Generic;
using System.Threading;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class StandInDeviceWatcher : IDeviceWatcher
    {
        private readonly object _lock = new object();
        private readonly StandInDeviceManager _deviceManager;
        private readonly Dictionary<StandInPrinter, string> _seen = new Dictionary<StandInPrinter, string>();
        private Timer _timer;

        public StandInDeviceWatcher(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        }

        public event DeviceChangedHandler DeviceChanged;

        public void Start()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    return;
                }
                _seen.Clear();
                foreach (var printer in _deviceManager.Printers)
                {
                    _seen[printer] = Connections(printer);
                }
                _timer = new Timer(state => Look(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Look()
        {
            var changes = new List<DeviceChangedEventArgs>();
            lock (_lock)
            {
                foreach (var printer in _deviceManager.Printers)
                {
                    var now = Connections(printer);
                    var before = _seen[printer];
                    if (now != before)
                    {
                        _seen[printer] = now;
                        var type = before.Length == 0 ? DeviceChangedEventArgs.ChangeType.Added
                            : now.Length == 0 ? DeviceChangedEventArgs.ChangeType.Removed : DeviceChangedEventArgs.ChangeType.Changed;
                        changes.Add(new DeviceChangedEventArgs(type, StandInDiscoveryRecords.DescribeAll(printer, false).AsSmartAppDeviceDataContract()));
                    }
                }
            }
            foreach (var change in changes)
            {
                DeviceChanged?.Invoke(this, change);
            }
        }

        /// <summary>
        /// The connections the printer is on now; empty when it is on none.
        /// </summary>
        private static string Connections(StandInPrinter printer)
        {
            if (!printer.Online)
            {
                return string.Empty;
            }
            return string.Join(" ", new[] { printer.Network?.IpAddress, printer.Usb?.Address, printer.WiFi?.Ssid }).Trim();
        }
    }
}
