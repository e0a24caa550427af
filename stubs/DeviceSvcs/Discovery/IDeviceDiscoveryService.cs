// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): runs the discovery providers and merges what they find.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Discovery
{
    public interface IDeviceDiscoveryService
    {
        /// <summary>
        /// Raised for each device a provider finds (FoundDevice), for each device seen the first
        /// time in a search (DeviceFound), with the merged record of a device whenever it changes
        /// (UniqueDevice), and once when the search ends (Finished).
        /// </summary>
        event DeviceDiscoveryServicesEventHandler DiscoveryEvent;

        bool PreferIpV4 { get; set; }

        bool SearchActive { get; }

        /// <summary>
        /// Only devices of these manufacturers are reported; an empty list reports all.
        /// </summary>
        void SetMfgFilters(IEnumerable<string> manufacturers);

        void SetEnabledProviders(IEnumerable<Guid> providerIds);

        /// <summary>
        /// How long each provider searches at most.
        /// </summary>
        void SetProviderDurations(IDictionary<Guid, TimeSpan> durations);

        /// <summary>
        /// How long after the start of the search each provider starts.
        /// </summary>
        void SetProviderDelayStarts(IDictionary<Guid, TimeSpan> delays);

        /// <summary>
        /// Back to all providers, default durations, no delays, no manufacturer filter.
        /// </summary>
        void RestoreDefaultProviderSettings();

        /// <summary>
        /// Starts a search in the background; false when one is already running or no provider
        /// is enabled.
        /// </summary>
        bool StartSearch();

        void StopSearch();

        /// <summary>
        /// The provider with this id, or null.
        /// </summary>
        IDiscoveryProvider GetRegisteredProvider(Guid providerId);

        /// <summary>
        /// The connection checks: the internet, and whether a printer answers.
        /// </summary>
        IConnectionHelper ConnectionHelper { get; }

        /// <summary>
        /// Reads the device's record again from what the providers see of its printer now: with
        /// force the new record's fields replace the old ones, else they fill what it lacks.
        /// </summary>
        Task RefreshDeviceAsync(DiscoveredDevice device, bool force = true);
    }
}
