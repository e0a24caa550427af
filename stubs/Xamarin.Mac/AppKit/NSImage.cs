// Stand-in for macOS AppKit: an image, from a file, from the encoded bytes (PNG, JPEG, ...) it was read
// from, or drawn at a size. The stand-in screen shows it by its file name.
using System.IO;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSImage : NSObject
    {
        public NSImage(string fileName)
        {
            FilePath = fileName;
            Name = Path.GetFileName(fileName);
        }

        public NSImage(CGSize size)
        {
            Size = size;
        }

        private NSImage(byte[] bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// The file the image was read from; null for one drawn in code or read from a stream.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// The encoded image, for one read from a stream.
        /// </summary>
        public byte[] Bytes { get; }

        public string Name { get; set; }

        public CGSize Size { get; set; }

        public static NSImage FromStream(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new NSImage(copy.ToArray());
            }
        }

        public void AddRepresentation(NSImageRep imageRep)
        {
        }

        public void LockFocus()
        {
        }

        public void UnlockFocus()
        {
        }

        public void Draw(CGRect rect)
        {
        }
    }
}
