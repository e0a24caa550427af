// Stand-in for macOS AppKit: the buttons of a window's title bar.
namespace AppKit
{
    public enum NSWindowButton : ulong
    {
        CloseButton = 0,
        MiniaturizeButton = 1,
        ZoomButton = 2
    }
}
