// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSImageInterpolation
    {
        Default,
        None,
        Low,
        Medium,
        High
    }
}
