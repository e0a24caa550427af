// Stand-in for macOS PdfKit: the boxes of a PDF page.
namespace PdfKit
{
    public enum PdfDisplayBox
    {
        Media = 0,
        Crop = 1
    }
}
