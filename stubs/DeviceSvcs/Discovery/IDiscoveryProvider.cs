// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one way of finding printers (Bonjour, USB, Wi-Fi setup network, ...).
using System;

namespace IXVEVO.Jarvis.Discovery
{
    public interface IDiscoveryProvider
    {
        event EventHandler<ProviderDiscoveryEventArgs> DeviceDiscoveryEvent;

        void StartSearch();

        void StopSearch();
    }
}
