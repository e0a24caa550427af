/*
 * A plain settable record of one network: whether it is Wi-Fi and connected, its SSID, an id
 * string and its encryption type.
 */
using IXVEVO.Jarvis.Definitions;

namespace IXVEVO.Jarvis.SysUtils
{
    public class NetworkInfo : INetworkInfo
    {
        public bool IsWifi { get; set; }

        public bool IsConnected { get; set; }

        public string Ssid { get; set; }

        public string NetworkIdGuid { get; set; }

        public WifiEncryptionType EncryptionType { get; set; }
    }
}
