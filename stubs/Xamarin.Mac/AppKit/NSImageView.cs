// Stand-in for macOS AppKit: a view showing an image.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSImageView : NSControl
    {
        public NSImageView()
        {
        }

        public NSImageView(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSImageView(IntPtr handle)
            : base(handle)
        {
        }

        public NSImage Image { get; set; }

        public override string ScreenKind => "image";

        public override string ScreenText => Image?.Name;
    }
}
