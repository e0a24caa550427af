// Stand-in for macOS CoreWlan: the frequency band of a Wi-Fi channel.
namespace CoreWlan
{
    public enum CWChannelBand : long
    {
        Band2GHz = 1,
        Band5GHz = 2
    }
}
