// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's network port.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum ConnectivityPortType
    {
        WifiDirectMode2,
        Wifi,
        Wired,
        TrustedWired
    }
}
