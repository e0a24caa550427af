// Stand-in for macOS ImageCaptureCore: the colours of a scan.
namespace ImageCaptureCore
{
    public enum ICScannerPixelDataType : ulong
    {
        Gray = 1,
        Rgb = 2
    }
}
