// Stand-in for macOS AppKit: a window, holding its content view (an empty view until one is set).
using Foundation;

namespace AppKit
{
    public class NSWindow : NSObject
    {
        public NSView ContentView { get; set; } = new NSView();
    }
}
