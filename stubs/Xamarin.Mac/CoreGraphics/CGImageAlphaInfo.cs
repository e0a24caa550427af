// Stand-in for macOS CoreGraphics: where a bitmap keeps its alpha, if it has one.
namespace CoreGraphics
{
    public enum CGImageAlphaInfo : uint
    {
        None = 0,
        PremultipliedLast = 1
    }
}
