// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSWindowTitleVisibility
    {
        Visible,
        Hidden
    }
}
