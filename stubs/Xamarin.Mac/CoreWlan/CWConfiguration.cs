// Stand-in for macOS CoreWlan: the configuration of a Wi-Fi interface (its remembered networks and settings,
// none of which the program reads).
using Foundation;

namespace CoreWlan
{
    public class CWConfiguration : NSObject
    {
    }
}
