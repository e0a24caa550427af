// Stand-in for macOS PdfKit: a page of a PDF document, or one made of an image: its size, the characters of its
// text, and a picture of it drawn with PdfPig's SkiaSharp renderer.
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using SkiaSharp;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Rendering.Skia;
using UglyToad.PdfPig.Writer;
using Pig = UglyToad.PdfPig;

namespace PdfKit
{
    public class PdfPage : NSObject
    {
        private readonly Pig.PdfDocument _document;
        private readonly int _number;
        private readonly NSImage _image;

        internal PdfPage(Pig.PdfDocument document, int number)
        {
            _document = document;
            _number = number;
        }

        /// <summary>
        /// A page of the image's size showing it.
        /// </summary>
        public PdfPage(NSImage image)
        {
            _image = image;
        }

        /// <summary>
        /// The characters of the page's text.
        /// </summary>
        public nint CharacterCount => _document == null ? 0 : _document.GetPage(_number).Letters.Count;

        /// <summary>
        /// The page's rectangle, in points.
        /// </summary>
        public CGRect GetBoundsForBox(PdfDisplayBox box)
        {
            if (_document == null)
            {
                return new CGRect(CGPoint.Empty, _image.Size);
            }
            var page = _document.GetPage(_number);
            return new CGRect(0, 0, page.Width, page.Height);
        }

        /// <summary>
        /// The page drawn on white within the size, its proportions kept.
        /// </summary>
        public NSImage GetThumbnail(CGSize size, PdfDisplayBox box)
        {
            var bounds = GetBoundsForBox(box);
            var scale = (float)Math.Min(size.Width / bounds.Width, size.Height / bounds.Height);
            var bitmap = _document != null
                ? _document.GetPageAsSKBitmap(_number, scale, SKColors.White)
                : _image.CGImage.Bitmap.Resize(new SKImageInfo(Math.Max(1, (int)(bounds.Width * scale)), Math.Max(1, (int)(bounds.Height * scale))), new SKSamplingOptions(SKFilterMode.Linear));
            return new NSImage(new CGImage(bitmap), CGSize.Empty);
        }

        internal void AddTo(PdfDocumentBuilder builder)
        {
            if (_document != null)
            {
                builder.AddPage(_document, _number);
                return;
            }
            var size = _image.Size;
            var page = builder.AddPage((double)size.Width, (double)size.Height);
            page.AddPng(_image.CGImage.Encode(false), new PdfRectangle(0, 0, (double)size.Width, (double)size.Height));
        }
    }
}
