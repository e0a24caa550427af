// Stand-in for macOS AppKit: a rectangle of a view that reports mouse movement to its owner.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSTrackingArea : NSObject
    {
        public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
        {
            Rect = rect;
            Options = options;
            Owner = owner;
        }

        public CGRect Rect { get; }

        public NSTrackingAreaOptions Options { get; }

        public NSObject Owner { get; }
    }
}
