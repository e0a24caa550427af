// Stand-in for macOS CoreWlan: the security of a Wi-Fi network (Unknown when the interface is not joined to one).
namespace CoreWlan
{
    public enum CWSecurity : long
    {
        None = 0,
        Wep = 1,
        WpaPersonal = 2,
        WpaPersonalMixed = 3,
        Wpa2Personal = 4,
        DynamicWep = 6,
        WpaEnterprise = 7,
        WpaEnterpriseMixed = 8,
        Wpa2Enterprise = 9,
        Unknown = long.MaxValue
    }
}
