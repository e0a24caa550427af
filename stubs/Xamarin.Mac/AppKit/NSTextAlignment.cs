// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSTextAlignment
    {
        Left = 0,
        Right = 1,
        Center = 2,
        Justified = 3,
        Natural = 4
    }
}
