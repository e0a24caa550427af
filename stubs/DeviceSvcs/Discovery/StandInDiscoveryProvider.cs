// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a discovery provider that finds the stand-in printers it can see.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Discovery
{
    public class StandInDiscoveryProvider : IDiscoveryProvider
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _search;

        public StandInDiscoveryProvider(StandInDeviceManager deviceManager, Guid providerId)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            DeviceManager = deviceManager;
            ProviderId = providerId;
        }

        public event EventHandler<ProviderDiscoveryEventArgs> DeviceDiscoveryEvent;

        public Guid ProviderId { get; private set; }

        protected StandInDeviceManager DeviceManager { get; private set; }

        /// <summary>
        /// Reports each printer the provider sees (DeviceFound) on a background thread, then
        /// DiscoveryCompleted. A search already running goes on.
        /// </summary>
        public void StartSearch()
        {
            CancellationTokenSource search;
            lock (_lock)
            {
                if (_search != null)
                {
                    return;
                }
                search = _search = new CancellationTokenSource();
            }
            DeviceManager.Logger?.LogInfo(LogLevel.Debug, $"provider {ProviderId} search started");
            Task.Run(() =>
            {
                try
                {
                    foreach (var found in Find())
                    {
                        if (search.IsCancellationRequested)
                        {
                            return;
                        }
                        Raise(new ProviderDiscoveryEventArgs(DeviceDiscoveryEventKind.DeviceFound, found.Value));
                    }
                    if (!search.IsCancellationRequested)
                    {
                        Raise(new ProviderDiscoveryEventArgs(DeviceDiscoveryEventKind.DiscoveryCompleted, null));
                    }
                }
                finally
                {
                    lock (_lock)
                    {
                        if (_search == search)
                        {
                            _search = null;
                        }
                    }
                }
            });
        }

        public void StopSearch()
        {
            lock (_lock)
            {
                _search?.Cancel();
                _search = null;
            }
        }

        /// <summary>
        /// The printers the provider sees now, each with the record the provider makes of it; a printer
        /// reached through the cloud only while the user who claimed it is signed in.
        /// </summary>
        internal List<KeyValuePair<StandInPrinter, DiscoveredDevice>> Find()
        {
            var found = new List<KeyValuePair<StandInPrinter, DiscoveredDevice>>();
            foreach (var printer in DeviceManager.Printers)
            {
                var device = StandInDiscoveryRecords.Describe(printer, ProviderId);
                var listed = !printer.Remote || ((StandInConnectedService)DeviceManager.ConnectedService).ClaimedPrinter(printer, LogonServiceActive.Instance) != null;
                if (device != null && Accepts(printer) && listed)
                {
                    found.Add(new KeyValuePair<StandInPrinter, DiscoveredDevice>(printer, device));
                }
            }
            return found;
        }

        /// <summary>
        /// Whether the provider's own settings let the printer through.
        /// </summary>
        protected virtual bool Accepts(StandInPrinter printer)
        {
            return true;
        }

        private void Raise(ProviderDiscoveryEventArgs args)
        {
            try
            {
                DeviceDiscoveryEvent?.Invoke(this, args);
            }
            catch (Exception e)
            {
                DeviceManager.Logger?.LogException("discovery event handler failed", e);
            }
        }
    }
}
