// Stand-in for macOS ImageIO: reads an encoded image (PNG, JPEG, ...): its properties and a thumbnail.
// The stand-in reads no thumbnail embedded in the file: a thumbnail is decoded from the image itself.
using System;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace ImageIO
{
    public class CGImageSource : IDisposable
    {
        private readonly byte[] _data;

        private CGImageSource(byte[] data)
        {
            _data = data;
        }

        public static CGImageSource FromData(NSData data)
        {
            return new CGImageSource(data.ToArray());
        }

        /// <summary>
        /// The image decoded whole, turned upright by its EXIF orientation where asked; null when none
        /// may be decoded from the image or the data is no image.
        /// </summary>
        public CGImage CreateThumbnail(int imageIndex, CGImageThumbnailOptions options)
        {
            if (imageIndex != 0 || !(options.CreateThumbnailFromImageAlways || options.CreateThumbnailFromImageIfAbsent))
            {
                return null;
            }
            using (var codec = SKCodec.Create(new SKMemoryStream(_data)))
            {
                var bitmap = codec == null ? null : SKBitmap.Decode(codec);
                if (bitmap == null)
                {
                    return null;
                }
                return new CGImage(options.CreateThumbnailWithTransform ? Upright(bitmap, codec.EncodedOrigin) : bitmap);
            }
        }

        /// <summary>
        /// The image's pixel width and height (PixelWidth, PixelHeight), or null when the data is no
        /// image.
        /// </summary>
        public NSDictionary CopyProperties(NSDictionary dict, int imageIndex)
        {
            var info = SKBitmap.DecodeBounds(_data);
            if (imageIndex != 0 || info.Width == 0)
            {
                return null;
            }
            return NSDictionary.FromObjectsAndKeys(new object[] { new NSNumber(info.Width), new NSNumber(info.Height) }, new object[] { CGImageProperties.PixelWidth, CGImageProperties.PixelHeight });
        }

        public void Dispose()
        {
        }

        private static SKBitmap Upright(SKBitmap bitmap, SKEncodedOrigin origin)
        {
            if (origin == SKEncodedOrigin.TopLeft)
            {
                return bitmap;
            }
            var turned = (int)origin >= (int)SKEncodedOrigin.LeftTop;
            var upright = new SKBitmap(turned ? bitmap.Height : bitmap.Width, turned ? bitmap.Width : bitmap.Height);
            using (var canvas = new SKCanvas(upright))
            {
                canvas.SetMatrix(OriginMatrix(origin, bitmap.Width, bitmap.Height));
                canvas.DrawBitmap(bitmap, 0, 0);
            }
            return upright;
        }

        // Maps the stored pixels to where they show upright.
        private static SKMatrix OriginMatrix(SKEncodedOrigin origin, int w, int h)
        {
            switch (origin)
            {
                case SKEncodedOrigin.TopRight: return new SKMatrix(-1, 0, w, 0, 1, 0, 0, 0, 1);
                case SKEncodedOrigin.BottomRight: return new SKMatrix(-1, 0, w, 0, -1, h, 0, 0, 1);
                case SKEncodedOrigin.BottomLeft: return new SKMatrix(1, 0, 0, 0, -1, h, 0, 0, 1);
                case SKEncodedOrigin.LeftTop: return new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1);
                case SKEncodedOrigin.RightTop: return new SKMatrix(0, -1, h, 1, 0, 0, 0, 0, 1);
                case SKEncodedOrigin.RightBottom: return new SKMatrix(0, -1, h, -1, 0, w, 0, 0, 1);
                default: return new SKMatrix(0, 1, 0, -1, 0, w, 0, 0, 1);
            }
        }
    }
}
