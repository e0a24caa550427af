// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a network port of a printer.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum ConnectivityPortType
    {
        Ethernet,
        PrimaryWifi,
        WiFiDirect,
        WapManaged
    }
}
