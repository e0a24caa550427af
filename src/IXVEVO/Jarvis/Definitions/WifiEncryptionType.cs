namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// Security of a Wi-Fi network. The code spells some of them in two ways; those share a value.
    /// </summary>
    public enum WifiEncryptionType
    {
        NotSet,
        NoEncryption,
        None = NoEncryption,
        Open = NoEncryption,
        WEP,
        Wep = WEP,
        WPA_PSK,
        Wpa = WPA_PSK,
        WPA2_PSK,
        Wpa2 = WPA2_PSK,
        WPA_Enterprise,
        WPA2_Enterprise
    }
}
