// Stand-in for macOS AppKit: an image, from a file, from the encoded bytes (PNG, JPEG, ...) it was read
// from, from a CGImage, or drawn at a size. Its pixels (CGImage) are read from the file or bytes when first
// asked for; its size is the pixel size. Drawing goes, as in AppKit, into the image whose focus is locked,
// in AppKit's coordinates (origin at the bottom left). The stand-in screen shows it by its file name.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace AppKit
{
    public class NSImage : NSObject
    {
        [ThreadStatic]
        private static NSImage _focused;

        private CGImage _cgImage;
        private CGSize? _size;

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

        /// <summary>
        /// As set, else the size of the image's pixels (Empty when it has none).
        /// </summary>
        public CGSize Size
        {
            get
            {
                if (_size == null)
                {
                    var info = _cgImage != null ? _cgImage.Bitmap.Info : Bytes != null ? SKBitmap.DecodeBounds(Bytes) : FilePath != null && File.Exists(FilePath) ? SKBitmap.DecodeBounds(FilePath) : SKImageInfo.Empty;
                    return new CGSize(info.Width, info.Height);
                }
                return _size.Value;
            }
            set
            {
                _size = value;
            }
        }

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
            if (CGImage == null)
            {
                var bitmap = new SKBitmap(new SKImageInfo(Math.Max(1, (int)Math.Round((double)Size.Width)), Math.Max(1, (int)Math.Round((double)Size.Height)), SKColorType.Rgba8888, SKAlphaType.Premul));
                bitmap.Erase(SKColors.Transparent);
                _cgImage = new CGImage(bitmap);
            }
            _focused = this;
            _transform = SKMatrix.Identity;
        }

        public void UnlockFocus()
        {
            if (_focused == this)
            {
                _focused = null;
                _transform = SKMatrix.Identity;
            }
        }

        public void Draw(CGRect rect)
        {
        }

        public NSImage(NSUrl url)
            : this(url.Path)
        {
        }

        public NSImage(NSData data)
            : this(data.ToArray())
        {
        }

        /// <summary>
        /// An image of the CGImage's pixels; an empty size takes the pixel size.
        /// </summary>
        public NSImage(CGImage cgImage, CGSize size)
        {
            _cgImage = cgImage;
            if (size != CGSize.Empty)
            {
                Size = size;
            }
        }

        /// <summary>
        /// The image's pixels; null for an image with none (no such file, bytes that are no image).
        /// </summary>
        public CGImage CGImage => _cgImage ?? (_cgImage = CGImage.Decode(Bytes ?? (FilePath != null && File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null)));

        /// <summary>
        /// The image's data as a TIFF; the stand-in encodes it losslessly as PNG, which its image reps
        /// read back alike.
        /// </summary>
        public NSData AsTiff()
        {
            return CGImage == null ? null : NSData.FromArray(CGImage.Encode(false));
        }

        /// <summary>
        /// Draws the source part of the image (all of it for an empty rectangle) into the destination of
        /// the image whose focus is locked, through the transform concatenated there.
        /// </summary>
        public void DrawInRect(CGRect dstSpacePortionRect, CGRect srcSpacePortionRect, NSCompositingOperation op, nfloat requestedAlpha)
        {
            if (CGImage == null)
            {
                return;
            }
            using (var canvas = FocusedCanvas())
            {
                if (canvas == null)
                {
                    return;
                }
                var height = CGImage.Bitmap.Height;
                SKRect? source = srcSpacePortionRect.IsEmpty ? (SKRect?)null : SKRect.Create((float)srcSpacePortionRect.X, (float)(height - srcSpacePortionRect.Y - srcSpacePortionRect.Height), (float)srcSpacePortionRect.Width, (float)srcSpacePortionRect.Height);
                // The picture's top row goes to the top of the destination, AppKit's y running upwards.
                canvas.Translate((float)dstSpacePortionRect.X, (float)(dstSpacePortionRect.Y + dstSpacePortionRect.Height));
                canvas.Scale(1, -1);
                var destination = SKRect.Create((float)dstSpacePortionRect.Width, (float)dstSpacePortionRect.Height);
                if (op == NSCompositingOperation.Copy)
                {
                    canvas.ClipRect(destination);
                    canvas.Clear(SKColors.Transparent);
                }
                CGImage.Draw(canvas, source, destination, op == NSCompositingOperation.SourceAtop ? SKBlendMode.SrcATop : SKBlendMode.SrcOver);
            }
        }

        public void Draw(CGRect dstRect, CGRect srcRect, NSCompositingOperation op, nfloat delta)
        {
            DrawInRect(dstRect, srcRect, op, delta);
        }

        /// <summary>
        /// The transform concatenated on the drawing of the image whose focus is locked.
        /// </summary>
        internal static SKMatrix Transform
        {
            get { return _transform; }
            set { _transform = value; }
        }

        [ThreadStatic]
        private static SKMatrix _transform;

        /// <summary>
        /// A canvas on the pixels of the image whose focus is locked, in AppKit's coordinates through the
        /// transform concatenated there; null when no image's focus is locked.
        /// </summary>
        internal static SKCanvas FocusedCanvas()
        {
            var target = _focused?.CGImage;
            if (target == null)
            {
                return null;
            }
            var canvas = new SKCanvas(target.Bitmap);
            canvas.SetMatrix(new SKMatrix(1, 0, 0, 0, -1, target.Bitmap.Height, 0, 0, 1).PreConcat(_transform));
            return canvas;
        }
    }
}
