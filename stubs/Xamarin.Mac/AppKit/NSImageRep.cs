// Stand-in for macOS AppKit: one representation of an image.
using Foundation;

namespace AppKit
{
    public class NSImageRep : NSObject
    {
    }
}
