/*
 * Runs one bounded device discovery pass and returns the associated devices it found, and offers a
 * helper that normalizes model names. GetInstalledDevicesAsync configures the shared discovery
 * service, subscribes a handler and waits on a cancellation token. The handler gathers unique
 * devices into a temporary list under a second lock; on the Finished event it filters that list
 * into the result and cancels the token. The outer lock keeps two calls from reconfiguring the
 * service at once, and the method unhooks the handler and restores default provider settings
 * before returning. Unique devices have their names passed through CheckAndUpdateName as they
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using System.Threading;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Runtime.CompilerServices;
using IXVEVO.Libs.EventAggregator;
using IXVEVO.AccountDashboard.Portable;

namespace IXVEVO.SmartAppVm
{
    public static class AssociatedProvider
    {
        /// <summary>
        /// Held for a whole discovery run, so only one call at a time changes filters, providers
        /// and timing on the discovery service.
        /// </summary>
        static readonly AsyncLock _macAssociatedProviderLock = new AsyncLock();
        /// <summary>
        /// Guards the temporary device list shared by handler invocations, including the copy taken
        /// on Finished.
        /// </summary>
        static readonly AsyncLock _macAssociatedProviderDevicesLock = new AsyncLock();
        /// <summary>
        /// Static initializers run in text order, so this is set before the duration table below
        /// copies it; changing it later does not change the table.
        /// </summary>
        static TimeSpan _discoveryTime = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Gives each of the five enabled providers 5 seconds of search time.
        /// </summary>
        static Dictionary<Guid,TimeSpan> _providerDuration = new Dictionary<Guid, TimeSpan>()
        {
            { DeviceProviderId.IppUsb, _discoveryTime },
            { DeviceProviderId.Usb, _discoveryTime },
            { DeviceProviderId.Associated, _discoveryTime },
            { DeviceProviderId.Bonjour, _discoveryTime },
            { DeviceProviderId.Wsd, _discoveryTime }
        };

        /// <summary>
        /// Starts every provider at once, with no delay.
        /// </summary>
        static Dictionary<Guid,TimeSpan> _providerDelayStart = new Dictionary<Guid, TimeSpan>()
        {
            { DeviceProviderId.IppUsb, TimeSpan.Zero },
            { DeviceProviderId.Usb, TimeSpan.Zero },
            { DeviceProviderId.Associated, TimeSpan.Zero },
            { DeviceProviderId.Bonjour, TimeSpan.Zero },
            { DeviceProviderId.Wsd, TimeSpan.Zero }
        };

        public static async Task<List<DiscoveredDevice>> GetInstalledDevicesAsync(IDeviceManager deviceMgr, ILogHelper logHelper = null)
        {
            logHelper?.LogEnter();
            var tempDevices = new List<DiscoveredDevice>();
            var devices = new List<DiscoveredDevice>();
            using (await _macAssociatedProviderLock.LockAsync())
            {
                var discoveryService = deviceMgr.DeviceDiscoveryService;
                var discoveryTokenSource = new CancellationTokenSource();
                var ct = discoveryTokenSource.Token;
#pragma warning disable CS0612 // Type or member is obsolete
                ct.GetAwaiter();
#pragma warning restore CS0612 // Type or member is obsolete
                DeviceDiscoveryServicesEventHandler discoveryEvent = async (o, args) =>
                {
                    logHelper?.LogInfo(LogLevel.Info, $"Got event {args.Kind.ToString()}");
                    if (args.Kind == DeviceDiscoveryServicesEventKind.UniqueDevice)
                    {
                        using (await _macAssociatedProviderDevicesLock.LockAsync())
                        {
                            DiscoveredDevice uniqueDevice = args.Device;
                            CheckAndUpdateName(uniqueDevice.AsDeviceDataContract());
                            logHelper?.LogInfo(LogLevel.Info, $"UniqueDevice: {uniqueDevice.DisplayName}, address:{uniqueDevice.Address}, IsAssociated={uniqueDevice.IsAssociated}, IsOnline={uniqueDevice.IsOnline}");
                            // Matches by Equals; a device already held is updated in place from
                            // the new event, so the list keeps one entry per device.
                            var discoveredDevice = tempDevices.FirstOrDefault(d => d.Equals(uniqueDevice));
                            if (discoveredDevice != null)
                            {
                                logHelper?.LogInfo(LogLevel.Info, $"Before InitializeFrom(args.Device) {uniqueDevice.DisplayName}, address:{uniqueDevice.Address}, IsAssociated={uniqueDevice.IsAssociated}, IsOnline={uniqueDevice.IsOnline}");
                                discoveredDevice.InitializeFrom(uniqueDevice);
                                logHelper?.LogInfo(LogLevel.Info, $"After InitializeFrom dm is now {discoveredDevice.DisplayName}, address:{uniqueDevice.Address}, IsAssociated={discoveredDevice.IsAssociated}, IsOnline={discoveredDevice.IsOnline}");
                            }
                            else
                            {
                                logHelper?.LogInfo(LogLevel.Info, $"Temporarily adding unique device {uniqueDevice.DisplayName}, address:{uniqueDevice.Address}, IsAssociated={uniqueDevice.IsAssociated}, IsOnline={uniqueDevice.IsOnline}");
                                tempDevices.Add(uniqueDevice);
                            }
                        }
                    }
                    else if (args.Kind == DeviceDiscoveryServicesEventKind.FoundDevice)
                    {
                        // FoundDevice events are only logged; just UniqueDevice events reach the
                        // result.
                        DiscoveredDevice foundDevice = args.Device;
                        logHelper?.LogInfo(LogLevel.Info, $"FoundDevice: {foundDevice.DisplayName}, address:{foundDevice.Address}, IsAssociated={foundDevice.IsAssociated}, IsOnline={foundDevice.IsOnline}");
                    }
                    else if (args.Kind == DeviceDiscoveryServicesEventKind.Finished)
                    {
                        List<DiscoveredDevice> snapshot;
                        using (await _macAssociatedProviderDevicesLock.LockAsync())
                        {
                            // Copies the list under the lock and then releases it before the
                            // per-device awaits below, so UniqueDevice events arriving meanwhile
                            // are not blocked and cannot change the list being iterated.
                            snapshot = tempDevices.ToList();
                        }
                        foreach (var dev in snapshot)
                        {
                            // A device reported on both USB and network is dropped before any
                            // association check.
                            if (dev.IsNetworkConnected && dev.IsUsbConnected)
                            {
                                logHelper?.LogInfo(LogLevel.Info, $"Ignoring {dev.DisplayName} because it was both USB and Network connected");
                                continue;
                            }
                            // Only associated devices are kept, and only when the product
                            // characteristics call returns true; a false result is logged as an
                            // error and the device is skipped.
                            if (dev.IsAssociated)
                            {
                                if (await deviceMgr.GetProductCharacteristics(dev.AsDeviceDataContract(), dev.ModelName, false, false, true))
                                {
                                    logHelper?.LogInfo(LogLevel.Info, $"Adding {dev.DisplayName}, address:{dev.Address}, IsAssociated={dev.IsAssociated}, IsOnline={dev.IsOnline}");
                                    devices.Add(dev);
                                }
                                else
                                {
                                    logHelper?.LogError($"Failed to get ProductCharacteristics for {dev.DisplayName}");
                                }
                            }
                        }
                        // Cancelling comes after every device is added, so the result list is
                        // complete when the awaiting method resumes.
                        discoveryTokenSource.Cancel();
                    }
                };

                // Restricts discovery to these two manufacturer names and prefers IPv4 addresses.
                discoveryService.SetMfgFilters(new List<string> { "IXVEVO", "Velvito-Calmelix" });
                discoveryService.PreferIpV4 = true;
                discoveryService.SetEnabledProviders(new List<Guid>
                {
                    DeviceProviderId.Associated,
                    DeviceProviderId.IppUsb,
                    DeviceProviderId.Usb,
                    DeviceProviderId.Bonjour,
                    DeviceProviderId.Wsd
                });
                discoveryService.SetProviderDurations(_providerDuration);
                discoveryService.SetProviderDelayStarts(_providerDelayStart);
                discoveryService.DiscoveryEvent += discoveryEvent;

                // When StartSearch returns false, no wait happens and the method goes straight to
                // cleanup.
                if (discoveryService.StartSearch())
                {
                    try
                    {
                        // Resumes when the Finished branch cancels the token; the resulting
                        // OperationCanceledException is the normal exit, after which the search is
                        // stopped.
                        await ct;
                    }
                    catch (OperationCanceledException)
                    {
                        //timed out successfully
                        discoveryService.StopSearch();
                    }
                }

                // Unhooks the handler and restores default provider settings so later users of the
                // shared service do not inherit this run's filters and timings.
                discoveryService.DiscoveryEvent -= discoveryEvent;
                discoveryService.RestoreDefaultProviderSettings();
                discoveryService = null;
                discoveryEvent = null;
            }
            logHelper?.LogExit();
            return devices;
        }

        /// <summary>
        /// Copies ModelName into a blank ModelSeriesName, then prefixes each name with "IXVEVO "
        /// unless it already starts with "IXVEVO " or "Velvito". Example: ModelName "X100" with a
        /// blank series gives "IXVEVO X100" for both. The checks are case-sensitive, and repeat
        /// calls change nothing.
        /// </summary>
        static public void CheckAndUpdateName(DeviceDataContract ddc)
        {
            // Blank here includes whitespace, but the prefix checks below only skip null or empty,
            // so a ModelName of "  " copied in becomes "IXVEVO   " in both fields.
            if (string.IsNullOrWhiteSpace(ddc.ModelSeriesName))
            {
                ddc.ModelSeriesName = ddc.ModelName;
            }

            if (!string.IsNullOrEmpty(ddc.ModelName)
                && !ddc.ModelName.StartsWith("IXVEVO ", StringComparison.Ordinal)
                && !ddc.ModelName.StartsWith("Velvito", StringComparison.Ordinal))
            {
                ddc.ModelName = "IXVEVO " + ddc.ModelName;
            }

            if (!string.IsNullOrEmpty(ddc.ModelSeriesName)
                && !ddc.ModelSeriesName.StartsWith("IXVEVO ", StringComparison.Ordinal)
                && !ddc.ModelSeriesName.StartsWith("Velvito", StringComparison.Ordinal))
            {
                ddc.ModelSeriesName = "IXVEVO " + ddc.ModelSeriesName;
            }
        }
    }
}
