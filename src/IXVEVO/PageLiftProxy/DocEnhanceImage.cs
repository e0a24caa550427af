/*
 * Decodes an encoded image, from a stream or a byte array, into a raw RGBA pixel buffer and can
 * encode that buffer again as a JPEG stream. The stream overload copies everything into memory and
 * hands the bytes to the byte-array overload. That overload decodes with NSImage on a thread-pool
 * task and draws the result into a CGBitmapContext whose backing store is PixelBytes. ToJpeg wraps
 * the same buffer in a context with the same layout and encodes it, so Init must have succeeded
 * first. Init failures come back as false, while ToJpeg lets exceptions escape.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CoreGraphics;
using AppKit;
using Foundation;
using IXVEVO.PageLiftProxy.Abstractions;

namespace IXVEVO.PageLiftProxy
{
    public class DocEnhanceImage : IDocEnhanceImage
    {
        /// <summary>
        /// Each pixel takes one 8-bit byte for each of R, G, B and alpha, so a row is 4 * Width
        /// bytes; a 1000 px wide image uses 4000 bytes per row.
        /// </summary>
        private const int bytesPerPixel = 4;
        private const int bitsPerComponent = 8;
        /// <summary>
        /// Alpha is premultiplied and stored last in big-endian 32-bit order, so memory holds
        /// R,G,B,A per pixel; Init and ToJpeg share this layout, so the buffer is read back exactly
        /// as it was written.
        /// </summary>
        private const CGBitmapFlags flags = CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big;

        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Holds Width * Height * 4 bytes after a successful Init and is the only pixel data ToJpeg
        /// reads.
        /// </summary>
        public byte[] PixelBytes { get; set; }

        public async Task<bool> Init(Stream stream)
        {
            try
            {
                using (MemoryStream memstream = new MemoryStream())
                {
                    await stream.CopyToAsync(memstream);
                    await stream.FlushAsync();
                    memstream.Seek(0, SeekOrigin.Begin);
                    // Rewinding is not needed by ToArray, which copies the whole buffer; the byte
                    // overload's result passes straight through.
                    return await Init(memstream.ToArray());
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<bool> Init(byte[] imgBytes)
        {
            // Decoding and drawing run off the calling thread, and Width, Height and PixelBytes
            // are assigned from that worker thread.
            return Task.Run(() =>
            {
                try
                {
                    using (NSImage image = new NSImage(NSData.FromArray(imgBytes)))
                    {
                        // Sizes come from the CGImage, which counts pixels rather than NSImage
                        // points.
                        Width = (int)image.CGImage.Width;
                        Height = (int)image.CGImage.Height;

                        int BytesPerRow = bytesPerPixel * Width;

                        // For an 800x600 image this allocates 800 * 600 * 4 = 1,920,000 bytes.
                        PixelBytes = new byte[Width * Height * bytesPerPixel];
                        using (CGColorSpace colorSpace = CGColorSpace.CreateGenericRgb())
                        {
                            // The context renders directly into PixelBytes, so after DrawImage the
                            // array holds the decoded pixels.
                            using (CGBitmapContext context = new CGBitmapContext(PixelBytes,
                                                                                 Width, Height,
                                                                                 bitsPerComponent, BytesPerRow,
                                                                                 colorSpace, flags))
                            {
                                // The target rectangle matches the bitmap size, so the image fills
                                // every pixel without scaling.
                                context.DrawImage(new CGRect(0, 0, Width, Height), image.CGImage);
                            }
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                    // Width and Height may already be updated when a later step throws.
                    return false;
                }
            });
        }

        public Task<bool> Init(string filename)
        {
            return null;
        }

        public async Task<Stream> ToJpeg()
        {
            await Task.Delay(0);
            int BytesPerRow = bytesPerPixel * Width;

            using (CGColorSpace colorSpace = CGColorSpace.CreateGenericRgb())
            {
                // Rebuilds a context over the existing buffer with the same format, so ToImage
                // reproduces the pixels Init drew.
                using (CGBitmapContext context = new CGBitmapContext(PixelBytes,
											 Width, Height,
											 bitsPerComponent, BytesPerRow,
											 colorSpace, flags))
                {
                    using (CGImage cgImage = context.ToImage())
                    {
                        using (NSBitmapImageRep imgRep = new NSBitmapImageRep(cgImage))
                        {
                            using (NSData nsData = imgRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Jpeg))
                            {
                                // The encoded bytes are copied into a new MemoryStream owned by
                                // the caller, because nsData is disposed when its using block
                                // ends.
                                Stream ReturnStream = new MemoryStream(nsData.ToArray());
                                ReturnStream.Seek(0, SeekOrigin.Begin);
                                return ReturnStream;
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Only the buffer reference is dropped; Width and Height keep their values.
            PixelBytes = null;
        }

    }
}
