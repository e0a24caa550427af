// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a single discovery provider's event reports.
namespace IXVEVO.Jarvis.Discovery
{
    public enum DeviceDiscoveryEventKind
    {
        DeviceFound,
        DiscoveryCompleted
    }
}
