// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSBackingStore : ulong
    {
        Buffered = 2
    }
}
