// Stand-in for macOS AppKit: a bitmap of an image; there is no drawing here, so it keeps only its size.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSBitmapImageRep : NSImageRep
    {
        public CGSize Size { get; set; }
    }
}
