// Stand-in for macOS ImageCaptureCore: bits per pixel component of a scan.
namespace ImageCaptureCore
{
    public enum ICScannerBitDepth : ulong
    {
        Bits8 = 8
    }
}
