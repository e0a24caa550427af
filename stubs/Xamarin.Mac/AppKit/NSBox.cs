// Stand-in for macOS AppKit: a box that groups views.
using System;
using CoreGraphics;

namespace AppKit
{
    public class NSBox : NSView
    {
        public NSBox()
        {
        }

        public NSBox(CGRect frameRect)
            : base(frameRect)
        {
        }

        public override string ScreenKind => "box";
    }
}
