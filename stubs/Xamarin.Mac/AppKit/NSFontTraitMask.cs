// Stand-in for macOS AppKit.
using System;

namespace AppKit
{
    [Flags]
    public enum NSFontTraitMask : ulong
    {
        Italic = 1,
        Bold = 2,
        Unbold = 4
    }
}
