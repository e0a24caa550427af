// Stand-in for macOS AVFoundation: the kinds of media a capture device delivers.
namespace AVFoundation
{
    public enum AVMediaTypes
    {
        Video = 0
    }
}
