namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// A network this computer is connected to, by Wi-Fi or by wire.
    /// </summary>
    public interface INetworkInfo
    {
        bool IsWifi { get; }

        bool IsConnected { get; }

        string Ssid { get; }

        string NetworkIdGuid { get; }

        WifiEncryptionType EncryptionType { get; }
    }
}
