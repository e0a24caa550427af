// Stand-in for macOS AppKit: the drawing context; nothing is drawn here, it keeps its settings.
using Foundation;

namespace AppKit
{
    public class NSGraphicsContext : NSObject
    {
        public static NSGraphicsContext CurrentContext { get; } = new NSGraphicsContext();

        public NSImageInterpolation ImageInterpolation { get; set; }
    }
}
