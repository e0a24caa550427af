// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSCellStateValue
    {
        Mixed = -1,
        Off = 0,
        On = 1
    }
}
