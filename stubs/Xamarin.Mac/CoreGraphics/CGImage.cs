// Stand-in for macOS CoreGraphics: a bitmap image, its pixels held by SkiaSharp. The other image stand-ins
// (AppKit, ImageIO, ImageKit) read and make their pixels through it.
using System;
using SkiaSharp;

namespace CoreGraphics
{
    public class CGImage : IDisposable
    {
        internal CGImage(SKBitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public nint Width => Bitmap.Width;

        public nint Height => Bitmap.Height;

        internal SKBitmap Bitmap { get; }

        /// <summary>
        /// The decoded image of the encoded bytes (PNG, JPEG, ...), or null when they are no image.
        /// </summary>
        internal static CGImage Decode(byte[] encoded)
        {
            var bitmap = encoded == null ? null : SKBitmap.Decode(encoded);
            return bitmap == null ? null : new CGImage(bitmap);
        }

        /// <summary>
        /// The image encoded as JPEG (quality 90) or, for any other kind, losslessly as PNG.
        /// </summary>
        internal byte[] Encode(bool jpeg)
        {
            using (var data = Bitmap.Encode(jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90))
            {
                return data.ToArray();
            }
        }

        /// <summary>
        /// Draws the part of the image (all of it for null) smoothly scaled into the canvas rectangle.
        /// </summary>
        internal void Draw(SKCanvas canvas, SKRect? source, SKRect destination, SKBlendMode blend = SKBlendMode.SrcOver)
        {
            using (var image = SKImage.FromBitmap(Bitmap))
            using (var paint = new SKPaint { BlendMode = blend })
            {
                canvas.DrawImage(image, source ?? SKRect.Create(Bitmap.Width, Bitmap.Height), destination, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), paint);
            }
        }

        public void Dispose()
        {
        }
    }
}
