// Stand-in for macOS AppKit: an image's pixels, which it can write as a JPEG or PNG file's data; one made to
// cache a view's drawing keeps only its size, as there is no drawing here.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSBitmapImageRep : NSImageRep
    {
        private readonly CGImage _image;

        /// <summary>
        /// A bitmap to draw into, of the size set; there is no drawing here.
        /// </summary>
        public NSBitmapImageRep()
        {
        }

        public NSBitmapImageRep(CGImage cgImage)
        {
            _image = cgImage;
        }

        public NSBitmapImageRep(NSData data)
        {
            _image = CGImage.Decode(data.ToArray()) ?? throw new ArgumentException("The data is no image", nameof(data));
        }

        public nint PixelsWide => _image.Width;

        public nint PixelsHigh => _image.Height;

        public NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties = null)
        {
            return NSData.FromArray(_image.Encode(storageType == NSBitmapImageFileType.Jpeg));
        }

        public CGSize Size { get; set; }
    }
}
