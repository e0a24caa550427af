// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's network port; the two spellings of the
// Wi-Fi and of the wired port are one value each.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum ConnectivityPortType
    {
        WifiDirectMode2,
        Wifi,
        Wired,
        TrustedWired,
        WiFiDirect,
        WapManaged,
        Ethernet = Wired,
        PrimaryWifi = Wifi
    }
}
