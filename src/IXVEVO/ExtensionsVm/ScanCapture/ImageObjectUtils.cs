/*
 * Static helpers that turn image data into AppKit and CoreGraphics objects and back into JPEG
 * streams. GetThumbnailAsync reads a storage file into NSData and asks ImageIO for a thumbnail.
 * CropOrRotateImage decodes a stream, rotates it through RotatedImage, optionally crops it to the
 * given bounds, and encodes the result with JpegStreamFromNSImage. GetImageProperties reports
 * pixel size and DPI through callbacks, and TryGetImagePixels checks the pixel count against a
 * fixed limit. RotatedImage keeps one IKImageView in a static field and reuses it, so every
 * rotation goes through that shared view.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using AppKit;
using CoreGraphics;
using Foundation;
using ImageIO;
using ImageKit;
using ObjCRuntime;

using IXVEVO.Jarvis.Storage;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
namespace IXVEVO.ExtensionsVm.ScanCapture
{
	public class ImageObjectUtils
	{
        /// <summary>
        /// Created on the first RotatedImage call and kept afterwards, so the image and angle from
        /// the last call stay on this shared view.
        /// </summary>
        private static IKImageView imageRotator;
        public static async Task<Stream> GetThumbnailAsync(IHPFile imgFile)
		{
			try
			{
                new NSImage(imgFile.Path);
                using (var stream = await imgFile.OpenAsync(JStorageFileAccess.Read))
                {
                    using (var data = NSData.FromStream(stream))
                    {
                        using (var src = CGImageSource.FromData(data))
                        {
                            // Uses a thumbnail already stored in the file when there is one, and
                            // decodes the full image only if none exists; the transform option
                            // applies the image's orientation so the thumbnail comes out upright.
                            var options = new CGImageThumbnailOptions
                            {
                                CreateThumbnailFromImageAlways = false,
                                CreateThumbnailFromImageIfAbsent = true,
                                CreateThumbnailWithTransform = true
                            };

                            // Index 0 selects the first image in the source, which matters for
                            // multi-image formats such as multi-page TIFF.
                            using (var cgImage = src.CreateThumbnail(0, options))
                            {
                                using (var rep = new NSBitmapImageRep(cgImage))
                                {
                                    using (var repdata = rep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Jpeg))
                                    {
                                        // The caller owns the returned stream, which is rewound to
                                        // 0; the native data and image objects are released as the
                                        // using blocks unwind.
                                        Stream thumbnailStream = new MemoryStream(repdata.ToArray());
                                        thumbnailStream.Seek(0, SeekOrigin.Begin);
                                        return thumbnailStream;
                                    }
                                }
                            }
                        }
                    }
                }
            }
			catch (Exception e)
			{
				// Every failure, including an unreadable file or undecodable data, reaches the
				// caller as InvalidDataException carrying only the original message.
				throw new InvalidDataException(e.Message);
			}
		}

        public static NSImage RotatedImage(NSImage image, int _angle, bool fit)
        {
            try
            {
                // Converts degrees to radians and reverses the direction: for example, 90 becomes
                // 270 degrees, which is about 4.712 radians.
                var angle = (nfloat)((360 - _angle) * Math.PI / 180);

                var r = new CGRect(0, 0, image.Size.Width, image.Size.Height);

                if (imageRotator == null)
                    imageRotator = new IKImageView();

                imageRotator?.SetImageimageProperties(image.CGImage, new NSDictionary());
                imageRotator.RotationAngle = angle;

                // An empty size makes NSImage take its size from the rotated CGImage's pixel
                // dimensions.
                return new NSImage(imageRotator.Image, CGSize.Empty);
            }
            catch (Exception e)
            {
                // Callers get null on any failure; CropOrRotateImage then fails inside its own try
                // block and also returns null.
                return null;
            }
        }

        /// <summary>
        /// Returns the decoded NSImage typed as object, or null if the stream is null or the data
        /// cannot be decoded; the stream is rewound first, so it must be seekable.
        /// </summary>
        public static async Task<object> CreateImageResource(Stream imgStream, bool isImport = false)
        {
            if (imgStream != null)
            {
                try
                {
                    imgStream.Seek(0, SeekOrigin.Begin);
                    var image = NSImage.FromStream(imgStream);
                    await Task.Delay(0);
                    return image;
                }
                catch (Exception exc)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

        }

		public static void FreeImageResource(object imgObject)
		{
        }

	    /// <summary>
	    /// Reads from the stream's current position without rewinding it, and reads only the
	    /// metadata of the first image, so the pixels are never decoded.
	    /// </summary>
	    public static async Task<bool> GetImageProperties(Stream imgStream, Action<int> setWidth, Action<int> setHeight, Action<int> setResolution)
		{
		    try
		    {
		        using (var data = NSData.FromStream(imgStream))
		        {
		            using (var src = CGImageSource.FromData(data))
		            {
		                using (var opts = new NSDictionary())
		                {
		                    using (var properties = src.CopyProperties(opts, 0))
		                    {
                                var PW = properties.ObjectForKey(CGImageProperties.PixelWidth);
                                // Converts the value through its string form; a missing width or
                                // height becomes 0.
                                var width = (PW != null) ? Convert.ToInt32(PW.ToString()):0;
		                        var PH = properties.ObjectForKey(CGImageProperties.PixelHeight);
                                var height = (PH != null) ? Convert.ToInt32(PH.ToString()) : 0;
		                        var xDpi = properties.ObjectForKey(CGImageProperties.DPIWidth) as NSNumber;
                                // When the image records no DPI, width / 8 stands in for it, so a
                                // 2400-pixel-wide image reports 300.
                                var resolution = (xDpi != null) ? xDpi.Int32Value : width / 8;
		                        setWidth?.Invoke(width);
		                        setHeight?.Invoke(height);
		                        setResolution?.Invoke(resolution);
		                        // Returns true even when the width, height or DPI fell back to a
		                        // default.
		                        return true;
		                    }
		                }
		            }
		        }
		    }
		    catch (Exception e)
		    {
		        await Task.Delay(0);
		        // On failure the callbacks have not all run, so callers should keep their own
		        // values when this returns false.
		        return false;
		    }
		}
        
		public static async Task<Stream> CropOrRotateImage(Stream src, int angle, Bounds bounds)
		{
			try
			{
                // A rect with zero width or height counts as empty, which means no crop; the same
                // flag is also passed to RotatedImage as fit.
                CGRect rect = new CGRect((float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
                src.Seek(0, SeekOrigin.Begin);
                using (var image = NSImage.FromStream(src))
                {
                    using (var refinedImage = RotatedImage(image, angle, rect.IsEmpty))
                    {
                        CGRect refImageRect = new CGRect(CGPoint.Empty, refinedImage.Size);
                        if (!rect.IsEmpty)
                        {
                            // CropToRect
                            if (rect.IntersectsWith(refImageRect))
                            {
                                // Clips the crop to the rotated image: for a 1000x800 image and
                                // bounds (900, 700, 300, 300), the crop becomes (900, 700, 100,
                                // 100).
                                rect.Intersect(refImageRect);
                                using (var finalImage = new NSImage(rect.Size))
                                {
                                    CGRect finalImageRect = new CGRect(CGPoint.Empty, rect.Size);
                                    finalImage.LockFocus();
                                    // Copies the source rect of the rotated image into the whole
                                    // new canvas at 1:1 scale and full opacity, using NSImage
                                    // coordinates, which start at the bottom-left.
                                    refinedImage.DrawInRect(finalImageRect, rect, NSCompositingOperation.Copy, 1);
                                    finalImage.UnlockFocus();

                                    return JpegStreamFromNSImage(finalImage);
                                }
                            }
                            else
                                return JpegStreamFromNSImage(refinedImage);
                        }

                        return JpegStreamFromNSImage(refinedImage);
                    }
                }
            }
            catch (Exception e)
            {
                await Task.Delay(0);
                return null;
            }
        }

        public static async Task<bool> TryGetImagePixels(Stream imgStream)
		{
            imgStream.Seek(0, SeekOrigin.Begin);
            // Goes through TIFF to get the true pixel dimensions instead of the point size;
            // decoding happens outside the try, so a stream that cannot be decoded faults the task
            // instead of returning false.
            using (var data = NSImage.FromStream(imgStream).AsTiff())
            {
                try
                {
                    var img = NSBitmapImageRep.ImageRepFromData(data) as NSBitmapImageRep;
                    // The limit is 80,000,000 pixels: 10000x8000 passes because it is exactly at
                    // the limit, while 10001x8000 is rejected.
                    if ((img.PixelsWide * img.PixelsHigh) > 80000000) //Max supported: 80MP
                        return false;
                    else
                        return true;
                }
                catch (OutOfMemoryException)
                {
                    return false;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return false;
                }
            }
		}


        public static async Task<Stream> AdjustBrightness(Stream src, double value, int resolution)
        {
            await Task.Delay(0);
            return null;
        }

        /// <summary>
        /// Encodes through TIFF and a bitmap representation into a JPEG with default properties;
        /// the caller owns the returned stream, positioned at 0.
        /// </summary>
        public static Stream JpegStreamFromNSImage(NSImage image)
        {
            using (var imageRep = new NSBitmapImageRep(image.AsTiff()))
            {
                using (var data = imageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Jpeg))
                {
                    Stream memStream = new MemoryStream(data.ToArray());
                    memStream.Seek(0, SeekOrigin.Begin);
                    return memStream;
                }
            }
        }
    }
}
