// Stand-in for macOS AppKit: the screens. There is one main screen of a fixed plain size, 1440 x 900 points.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSScreen : NSObject
    {
        private static readonly NSScreen _mainScreen = new NSScreen(new CGRect(0, 0, 1440, 900));

        private NSScreen(CGRect frame)
        {
            Frame = frame;
        }

        public static NSScreen MainScreen => _mainScreen;

        public CGRect Frame { get; }
    }
}
