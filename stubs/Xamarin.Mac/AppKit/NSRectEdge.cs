// Stand-in for macOS AppKit: the edge of a rectangle a popover is shown against.
namespace AppKit
{
    public enum NSRectEdge
    {
        MinXEdge = 0
    }
}
