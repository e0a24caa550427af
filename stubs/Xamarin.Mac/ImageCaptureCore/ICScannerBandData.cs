// Stand-in for macOS ImageCaptureCore: a band of a memory-based scan; the stand-in scans to files only.
using Foundation;

namespace ImageCaptureCore
{
    public class ICScannerBandData : NSObject
    {
    }
}
