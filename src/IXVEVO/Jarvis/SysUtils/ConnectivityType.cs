namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// How this computer reaches the network. The e-prefixed names are another spelling of the
    /// same values.
    /// </summary>
    public enum ConnectivityType
    {
        Unknown,
        None,
        Wifi,
        Ethernet,
        Mobile,
        Bluetooth,
        Network,
        USB,
        eUnknown = Unknown,
        eWireless = Wifi,
        eEthernet = Ethernet
    }
}
