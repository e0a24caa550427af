// Stand-in for macOS AppKit: the file format an NSBitmapImageRep writes.
namespace AppKit
{
    public enum NSBitmapImageFileType : ulong
    {
        Jpeg = 3
    }
}
