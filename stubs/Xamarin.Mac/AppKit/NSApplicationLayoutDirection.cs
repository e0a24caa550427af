// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSApplicationLayoutDirection
    {
        LeftToRight,
        RightToLeft
    }
}
