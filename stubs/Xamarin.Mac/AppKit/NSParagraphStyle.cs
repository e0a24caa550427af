// Stand-in for macOS AppKit: how the lines of a paragraph are laid out.
using Foundation;

namespace AppKit
{
    public class NSParagraphStyle : NSObject
    {
        public NSTextAlignment Alignment { get; set; }
    }
}
