// Stand-in for macOS AppKit: the border of a scroll view or box.
namespace AppKit
{
    public enum NSBorderType
    {
        NoBorder,
        LineBorder,
        BezelBorder,
        GrooveBorder
    }
}
