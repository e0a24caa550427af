// Stand-in for macOS CoreGraphics: how a bitmap context lays out its pixels (alpha and byte order).
using System;

namespace CoreGraphics
{
    [Flags]
    public enum CGBitmapFlags : uint
    {
        PremultipliedLast = 1,
        ByteOrder32Big = 4 << 12
    }
}
