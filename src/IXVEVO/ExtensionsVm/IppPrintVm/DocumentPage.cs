using AppKit;
using CoreGraphics;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// One page of a document's preview: the file of its picture, the picture, and its size in
    /// pixels.
    /// </summary>
    public class DocumentPage
    {
        public IHPFile DocPageFile { get; set; }

        public NSImage DocImageSource { get; set; }

        public CGSize MediaSizePixels { get; set; }
    }
}
