// Stand-in for macOS ImageCaptureCore: how a scanner hands over what it scanned.
namespace ImageCaptureCore
{
    public enum ICScannerTransferMode : ulong
    {
        FileBased = 0
    }
}
