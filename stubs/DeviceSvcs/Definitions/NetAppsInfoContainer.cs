// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's network applications (Bonjour, Wi-Fi Direct printing).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class NetAppsInfoContainer
    {
        public string BonjourName { get; set; }

        public EnableDisableEnum WifiDirectPrintEnabled { get; set; }
    }
}
