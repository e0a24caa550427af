// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one event of the discovery service.
using System;

namespace IXVEVO.Jarvis.Discovery
{
    public class DeviceDiscoveryServicesEventArgs : EventArgs
    {
        public DeviceDiscoveryServicesEventArgs(DeviceDiscoveryServicesEventKind kind, DiscoveredDevice device)
        {
            Kind = kind;
            Device = device;
        }

        public DeviceDiscoveryServicesEventKind Kind { get; private set; }

        /// <summary>
        /// The device the event is about; null for Finished.
        /// </summary>
        public DiscoveredDevice Device { get; private set; }
    }
}
