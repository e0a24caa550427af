// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): runs the stand-in providers and merges what they find into one record per printer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Discovery.Ble;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Discovery
{
    public class StandInDeviceDiscoveryService : IDeviceDiscoveryService
    {
        /// <summary>
        /// How long a provider searches when no duration is set for it.
        /// </summary>
        public static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The providers a search runs when none are set: the network and USB ones.
        /// </summary>
        public static readonly IReadOnlyList<Guid> DefaultProviders = new List<Guid>
        {
            DeviceProviderId.Bonjour,
            DeviceProviderId.Wsd,
            DeviceProviderId.Usb,
            DeviceProviderId.IppUsb,
            DeviceProviderId.Associated
        };

        private readonly object _lock = new object();
        private readonly StandInDeviceManager _deviceManager;
        private readonly Dictionary<Guid, StandInDiscoveryProvider> _providers = new Dictionary<Guid, StandInDiscoveryProvider>();
        private List<Guid> _enabledProviders;
        private Dictionary<Guid, TimeSpan> _durations;
        private Dictionary<Guid, TimeSpan> _delayStarts;
        private List<string> _mfgFilters;
        private CancellationTokenSource _run;

        public StandInDeviceDiscoveryService(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
            foreach (var providerId in StandInDiscoveryRecords.SearchProviders)
            {
                _providers[providerId] = providerId == DeviceProviderId.BluetoothLe
                    ? new StandInBleProvider(deviceManager)
                    : new StandInDiscoveryProvider(deviceManager, providerId);
            }
            RestoreDefaultProviderSettings();
        }

        public event DeviceDiscoveryServicesEventHandler DiscoveryEvent;

        public bool PreferIpV4 { get; set; }

        public IConnectionHelper ConnectionHelper => _deviceManager.ConnectionHelper;

        public bool SearchActive
        {
            get
            {
                lock (_lock)
                {
                    return _run != null;
                }
            }
        }

        public void SetMfgFilters(IEnumerable<string> manufacturers)
        {
            lock (_lock)
            {
                _mfgFilters = manufacturers == null ? new List<string>() : manufacturers.ToList();
            }
        }

        public void SetEnabledProviders(IEnumerable<Guid> providerIds)
        {
            lock (_lock)
            {
                _enabledProviders = providerIds == null ? new List<Guid>() : providerIds.Distinct().ToList();
            }
        }

        public void SetProviderDurations(IDictionary<Guid, TimeSpan> durations)
        {
            lock (_lock)
            {
                _durations = durations == null ? new Dictionary<Guid, TimeSpan>() : new Dictionary<Guid, TimeSpan>(durations);
            }
        }

        public void SetProviderDelayStarts(IDictionary<Guid, TimeSpan> delays)
        {
            lock (_lock)
            {
                _delayStarts = delays == null ? new Dictionary<Guid, TimeSpan>() : new Dictionary<Guid, TimeSpan>(delays);
            }
        }

        public void RestoreDefaultProviderSettings()
        {
            lock (_lock)
            {
                _enabledProviders = new List<Guid>(DefaultProviders);
                _durations = new Dictionary<Guid, TimeSpan>();
                _delayStarts = new Dictionary<Guid, TimeSpan>();
                _mfgFilters = new List<string>();
                PreferIpV4 = false;
            }
        }

        public IDiscoveryProvider GetRegisteredProvider(Guid providerId)
        {
            StandInDiscoveryProvider provider;
            return _providers.TryGetValue(providerId, out provider) ? provider : null;
        }

        /// <summary>
        /// Each enabled provider starts after its delay and reports every printer it sees; the
        /// stand-in providers see all their printers at once, so a provider ends as soon as it
        /// has reported them, or when its duration is over. Finished follows the last provider.
        /// </summary>
        public bool StartSearch()
        {
            CancellationTokenSource run;
            List<(StandInDiscoveryProvider Provider, TimeSpan Delay, TimeSpan Duration)> providers;
            List<string> mfgFilters;
            bool preferIpV4;
            lock (_lock)
            {
                if (_run != null)
                {
                    return false;
                }
                providers = _enabledProviders
                    .Where(id => _providers.ContainsKey(id))
                    .Select(id => (_providers[id],
                        _delayStarts.ContainsKey(id) ? _delayStarts[id] : TimeSpan.Zero,
                        _durations.ContainsKey(id) ? _durations[id] : DefaultDuration))
                    .OrderBy(p => p.Item2)
                    .ToList();
                if (providers.Count == 0)
                {
                    return false;
                }
                mfgFilters = new List<string>(_mfgFilters);
                preferIpV4 = PreferIpV4;
                run = _run = new CancellationTokenSource();
            }
            _deviceManager.Logger?.LogInfo(LogLevel.Debug, $"discovery search started with {providers.Count} providers");
            Task.Run(() => RunSearch(run, providers, mfgFilters, preferIpV4));
            return true;
        }

        public void StopSearch()
        {
            CancellationTokenSource run;
            lock (_lock)
            {
                run = _run;
            }
            if (run != null)
            {
                run.Cancel();
                End(run);
            }
        }

        public Task RefreshDeviceAsync(DiscoveredDevice device, bool force = true)
        {
            var printer = _deviceManager.FindPrinter(device);
            if (printer != null)
            {
                device.Merge(StandInDiscoveryRecords.DescribeAll(printer, PreferIpV4), PreferIpV4, force);
            }
            return Task.CompletedTask;
        }

        private async Task RunSearch(CancellationTokenSource run, List<(StandInDiscoveryProvider Provider, TimeSpan Delay, TimeSpan Duration)> providers,
            List<string> mfgFilters, bool preferIpV4)
        {
            var token = run.Token;
            var start = DateTime.UtcNow;
            var unique = new List<DiscoveredDevice>();
            try
            {
                foreach (var scheduled in providers)
                {
                    var wait = start + scheduled.Delay - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero)
                    {
                        await Task.Delay(wait, token);
                    }
                    var deadline = start + scheduled.Delay + scheduled.Duration;
                    foreach (var found in scheduled.Provider.Find())
                    {
                        if (token.IsCancellationRequested || DateTime.UtcNow > deadline)
                        {
                            break;
                        }
                        if (MatchesFilters(found.Key, mfgFilters))
                        {
                            Report(token, unique, found.Value, preferIpV4);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _deviceManager.Logger?.LogException("discovery search failed", e);
            }
            End(run);
        }

        /// <summary>
        /// FoundDevice with the provider's record, DeviceFound the first time the printer is seen,
        /// then UniqueDevice with the printer's merged record.
        /// </summary>
        private void Report(CancellationToken token, List<DiscoveredDevice> unique, DiscoveredDevice device, bool preferIpV4)
        {
            Raise(token, DeviceDiscoveryServicesEventKind.FoundDevice, device);

            var record = unique.FirstOrDefault(d => d.Equals(device));
            if (record == null)
            {
                record = new DiscoveredDevice();
                record.InitializeFrom(device, preferIpV4);
                unique.Add(record);
                Raise(token, DeviceDiscoveryServicesEventKind.DeviceFound, record);
            }
            else
            {
                record.InitializeFrom(device, preferIpV4);
            }
            Raise(token, DeviceDiscoveryServicesEventKind.UniqueDevice, record);
        }

        /// <summary>
        /// Ends the search once, whether it ran out or was stopped, and raises Finished.
        /// </summary>
        private void End(CancellationTokenSource run)
        {
            lock (_lock)
            {
                if (_run != run)
                {
                    return;
                }
                _run = null;
            }
            _deviceManager.Logger?.LogInfo(LogLevel.Debug, "discovery search finished");
            Invoke(DeviceDiscoveryServicesEventKind.Finished, null);
        }

        private void Raise(CancellationToken token, DeviceDiscoveryServicesEventKind kind, DiscoveredDevice device)
        {
            if (!token.IsCancellationRequested)
            {
                Invoke(kind, device);
            }
        }

        private void Invoke(DeviceDiscoveryServicesEventKind kind, DiscoveredDevice device)
        {
            try
            {
                DiscoveryEvent?.Invoke(this, new DeviceDiscoveryServicesEventArgs(kind, device));
            }
            catch (Exception e)
            {
                _deviceManager.Logger?.LogException("discovery event handler failed", e);
            }
        }

        private static bool MatchesFilters(StandInPrinter printer, List<string> mfgFilters)
        {
            return mfgFilters.Count == 0
                || mfgFilters.Any(m => string.Equals(m, printer.Manufacturer, StringComparison.OrdinalIgnoreCase));
        }
    }
}
