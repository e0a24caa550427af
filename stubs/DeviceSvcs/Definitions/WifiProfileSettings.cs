// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Wi-Fi network a printer is joined to.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class WifiProfileSettings
    {
        public string SSID { get; set; }
    }
}
