// Stand-in for macOS AppKit: a view, a rectangle of a window; it keeps its frame.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSView : NSObject
    {
        public NSView()
        {
        }

        public NSView(CGRect frameRect)
        {
            Frame = frameRect;
        }

        public NSView(IntPtr handle)
            : base(handle)
        {
        }

        public virtual CGRect Frame { get; set; }
    }
}
