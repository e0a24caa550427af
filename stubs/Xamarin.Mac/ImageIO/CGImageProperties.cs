// Stand-in for macOS ImageIO: the keys of an image's properties.
using Foundation;

namespace ImageIO
{
    public static class CGImageProperties
    {
        public static NSString PixelWidth { get; } = new NSString("PixelWidth");

        public static NSString PixelHeight { get; } = new NSString("PixelHeight");

        public static NSString DPIWidth { get; } = new NSString("DPIWidth");

    }
}
