// Stand-in for macOS AppKit: an image, kept as the encoded bytes (PNG, JPEG, ...) it was read from.
using System.IO;
using Foundation;

namespace AppKit
{
    public class NSImage : NSObject
    {
        private NSImage(byte[] bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// The encoded image.
        /// </summary>
        public byte[] Bytes { get; }

        public static NSImage FromStream(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new NSImage(copy.ToArray());
            }
        }
    }
}
