// Stand-in for macOS ImageIO: writes images to a file, as JPEG for public.jpeg and PNG otherwise; the
// stand-in writes the first image added.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using MobileCoreServices;

namespace ImageIO
{
    public class CGImageDestination : IDisposable
    {
        private readonly string _path;
        private readonly string _type;
        private CGImage _image;

        private CGImageDestination(string path, string type)
        {
            _path = path;
            _type = type;
        }

        public static CGImageDestination Create(NSUrl url, string typeIdentifier, int imageCount)
        {
            return new CGImageDestination(url.Path, typeIdentifier);
        }

        public void AddImage(CGImage image, CGImageDestinationOptions options)
        {
            _image = _image ?? image;
        }

        /// <summary>
        /// Writes the file; false when no image was added.
        /// </summary>
        public bool Close()
        {
            if (_image == null)
            {
                return false;
            }
            File.WriteAllBytes(_path, _image.Encode(_type == UTType.JPEG));
            return true;
        }

        public void Dispose()
        {
        }
    }
}
