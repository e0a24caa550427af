// Stand-in for macOS CoreGraphics: a drawing context over the caller's pixel buffer. It takes 8-bit RGBA
// pixels with the alpha premultiplied and last (the bytes R, G, B, A in memory), the first row the top
// of the picture; drawing writes the buffer, ToImage copies it.
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace CoreGraphics
{
    public class CGBitmapContext : IDisposable
    {
        private readonly byte[] _data;
        private readonly SKImageInfo _info;
        private readonly int _bytesPerRow;

        public CGBitmapContext(byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
        {
            if (bitsPerComponent != 8 || !bitmapInfo.HasFlag(CGBitmapFlags.PremultipliedLast) || bytesPerRow < width * 4 || data.Length < bytesPerRow * height)
            {
                throw new ArgumentException("The stand-in draws only into 8-bit RGBA buffers, premultiplied, alpha last, large enough for the rows given");
            }
            _data = data;
            _info = new SKImageInfo((int)width, (int)height, SKColorType.Rgba8888, SKAlphaType.Premul);
            _bytesPerRow = (int)bytesPerRow;
        }

        /// <summary>
        /// Draws the image scaled into the rectangle, whose origin is the bottom left of the context.
        /// </summary>
        public void DrawImage(CGRect rect, CGImage image)
        {
            var handle = GCHandle.Alloc(_data, GCHandleType.Pinned);
            try
            {
                using (var target = new SKBitmap())
                {
                    target.InstallPixels(_info, handle.AddrOfPinnedObject(), _bytesPerRow);
                    using (var canvas = new SKCanvas(target))
                    {
                        var top = (float)(_info.Height - rect.Y - rect.Height);
                        image.Draw(canvas, null, SKRect.Create((float)rect.X, top, (float)rect.Width, (float)rect.Height));
                    }
                }
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// An image of what the buffer holds now.
        /// </summary>
        public CGImage ToImage()
        {
            ToGray();
            var bitmap = new SKBitmap(_info);
            var row = _info.Width * 4;
            var pixels = bitmap.GetPixels();
            for (var y = 0; y < _info.Height; y++)
            {
                Marshal.Copy(_data, y * _bytesPerRow, pixels + y * row, row);
            }
            return new CGImage(bitmap);
        }

        public void Dispose()
        {
        }
    

        private readonly bool _gray;

        /// <summary>
        /// A context over a buffer of its own (data IntPtr.Zero, any bytesPerRow); in a grey colour
        /// space what is drawn keeps only its brightness.
        /// </summary>
        public CGBitmapContext(IntPtr data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGImageAlphaInfo bitmapInfo)
            : this(new byte[width * height * 4], width, height, 8, width * 4, colorSpace, CGBitmapFlags.PremultipliedLast)
        {
            if (data != IntPtr.Zero)
            {
                throw new ArgumentException("The stand-in draws only into a buffer of its own here", nameof(data));
            }
            _gray = colorSpace.IsGray;
        }

        /// <summary>
        /// Makes each pixel grey of its brightness when the context is grey.
        /// </summary>
        private void ToGray()
        {
            for (var i = 0; _gray && i < _data.Length; i += 4)
            {
                var y = (byte)(0.299 * _data[i] + 0.587 * _data[i + 1] + 0.114 * _data[i + 2]);
                _data[i] = _data[i + 1] = _data[i + 2] = y;
                _data[i + 3] = 255;
            }
        }
}
}
