// Stand-in for macOS AppKit.
using System;

namespace AppKit
{
    [Flags]
    public enum NSTrackingAreaOptions : ulong
    {
        MouseEnteredAndExited = 0x01,
        MouseMoved = 0x02,
        ActiveInKeyWindow = 0x20,
        InVisibleRect = 0x200
    }
}
