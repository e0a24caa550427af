// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the handler of the discovery service's events.
namespace IXVEVO.Jarvis.Discovery
{
    public delegate void DeviceDiscoveryServicesEventHandler(object sender, DeviceDiscoveryServicesEventArgs args);
}
