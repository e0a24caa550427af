// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a discovery service event reports.
namespace IXVEVO.Jarvis.Discovery
{
    public enum DeviceDiscoveryServicesEventKind
    {
        FoundDevice,
        DeviceFound,
        UniqueDevice,
        Finished
    }
}
