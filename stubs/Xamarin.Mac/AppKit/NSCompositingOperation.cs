// Stand-in for macOS AppKit: how drawn pixels combine with those already there.
namespace AppKit
{
    public enum NSCompositingOperation : ulong
    {
        Copy = 1,
        SourceOver = 2,
        SourceAtop = 5
    }
}
