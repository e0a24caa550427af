// Stand-in for macOS AppKit: a paragraph style that can be changed.
namespace AppKit
{
    public class NSMutableParagraphStyle : NSParagraphStyle
    {
    }
}
