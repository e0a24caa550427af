// Stand-in for macOS AppKit: one representation of an image; the stand-in's are bitmaps.
using Foundation;

namespace AppKit
{
    public class NSImageRep : NSObject
    {
        /// <summary>
        /// A bitmap rep of the encoded image, or null when the data is no image.
        /// </summary>
        public static NSImageRep ImageRepFromData(NSData data)
        {
            var image = CoreGraphics.CGImage.Decode(data?.ToArray());
            return image == null ? null : new NSBitmapImageRep(image);
        }
    }
}
