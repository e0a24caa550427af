// Stand-in for macOS AppKit: an image, from a file or drawn at a size. The stand-in screen shows it by
// its file name.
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

        /// <summary>
        /// The file the image was read from; null for one drawn in code.
        /// </summary>
        public string FilePath { get; }

        public string Name { get; set; }

        public CGSize Size { get; set; }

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
