// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSAlertStyle
    {
        Warning,
        Informational,
        Critical
    }
}
