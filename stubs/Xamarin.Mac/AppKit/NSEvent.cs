// Stand-in for macOS AppKit: a mouse or keyboard event.
using Foundation;

namespace AppKit
{
    public class NSEvent : NSObject
    {
    }
}
