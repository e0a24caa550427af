// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one event of a single discovery provider.
using System;

namespace IXVEVO.Jarvis.Discovery
{
    public class ProviderDiscoveryEventArgs : EventArgs
    {
        public ProviderDiscoveryEventArgs(DeviceDiscoveryEventKind kind, DiscoveredDevice device)
        {
            Kind = kind;
            Device = device;
        }

        public DeviceDiscoveryEventKind Kind { get; private set; }

        /// <summary>
        /// The device found; null for DiscoveryCompleted.
        /// </summary>
        public DiscoveredDevice Device { get; private set; }
    }
}
