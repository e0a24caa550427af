// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Wi-Fi profile a printer joins a network with, or is joined to.
using IXVEVO.Jarvis.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class WifiProfileSettings
    {
        public string SSID { get; set; }

        public WifiCommunicationMode CommunicationMode { get; set; }

        public WifiEncryptionType EncryptionType { get; set; }

        public string Password { get; set; }
    }
}
