// Stand-in for the vendor's document classification SDK (PepperSDK): the on-device classification of an
// image, run by adding it to an operation queue. It reads the image's pixels: a light ground with dark
// marks and little colour is a document (a receipt when at least twice as long as wide), anything else a
// photo. A document's text lines run along the axis whose inked rows (or columns) blank gaps part most,
// and its ink leans toward the side where the lines start; a photo's top is its brightest edge.
using System;
using System.Linq;
using AppKit;
using Foundation;
using SkiaSharp;

namespace PepperSDK
{
    public class PPOnDeviceDocumentClassificationTask : NSOperation
    {
        // About this many pixels are read along the image's long side.
        private const int Samples = 500;

        private readonly NSImage _image;

        public PPOnDeviceDocumentClassificationTask(NSImage image)
        {
            _image = image;
        }

        /// <summary>
        /// Raised with the result, or with an error when the image can't be read.
        /// </summary>
        public event Action<PPOnDeviceDocumentClassificationResult, NSError> TaskCompletion;

        public override void Main()
        {
            // SkiaSharp finds no codec for data that is no image, and Decode throws on a missing codec.
            using (var codec = SKCodec.Create(new SKMemoryStream(_image.Bytes)))
            using (var bitmap = codec != null ? SKBitmap.Decode(codec) : null)
            {
                if (bitmap == null)
                {
                    TaskCompletion?.Invoke(null, new NSError(new NSString("PPDocumentClassification"), 1));
                    return;
                }
                TaskCompletion?.Invoke(Classify(bitmap), null);
            }
        }

        private static PPOnDeviceDocumentClassificationResult Classify(SKBitmap bitmap)
        {
            int step = Math.Max(1, Math.Max(bitmap.Width, bitmap.Height) / Samples);
            int width = (bitmap.Width + step - 1) / step;
            int height = (bitmap.Height + step - 1) / step;
            var inkInRow = new int[height];
            var inkInColumn = new int[width];
            // Brightness in the outer quarter at the top, right, bottom and left.
            var edges = new double[4];
            int light = 0, ink = 0, colour = 0;
            double inkX = 0, inkY = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var pixel = bitmap.GetPixel(x * step, y * step);
                    double luma = (0.299 * pixel.Red + 0.587 * pixel.Green + 0.114 * pixel.Blue) / 255;
                    int chroma = Math.Max(pixel.Red, Math.Max(pixel.Green, pixel.Blue)) - Math.Min(pixel.Red, Math.Min(pixel.Green, pixel.Blue));
                    light += luma > 0.75 ? 1 : 0;
                    colour += chroma > 64 ? 1 : 0;
                    if (luma < 0.4)
                    {
                        ink++;
                        inkInRow[y]++;
                        inkInColumn[x]++;
                        inkX += x;
                        inkY += y;
                    }
                    edges[0] += y < height / 4 ? luma : 0;
                    edges[1] += x >= width - width / 4 ? luma : 0;
                    edges[2] += y >= height - height / 4 ? luma : 0;
                    edges[3] += x < width / 4 ? luma : 0;
                }
            }

            double pixels = width * height;
            if (light / pixels < 0.5 || ink / pixels < 0.005 || colour / pixels > 0.1)
            {
                // The brightest edge is the photo's top: at the right, the photo is turned a quarter clockwise.
                var turns = new[] { PPDocumentOrientationEnum.Standard, PPDocumentOrientationEnum.Clockwise90, PPDocumentOrientationEnum.ReverseStandard, PPDocumentOrientationEnum.CounterClockwise90 };
                return Result(PPDocumentClassEnum.Photo, turns[Array.IndexOf(edges, edges.Max())]);
            }
            var type = Math.Max(width, height) >= 2 * Math.Min(width, height) ? PPDocumentClassEnum.Receipt : PPDocumentClassEnum.GeneralDocument;
            if (Gaps(inkInRow) >= Gaps(inkInColumn))
            {
                return Result(type, inkX / ink <= Middle(inkInColumn) ? PPDocumentOrientationEnum.Standard : PPDocumentOrientationEnum.ReverseStandard);
            }
            return Result(type, inkY / ink >= Middle(inkInRow) ? PPDocumentOrientationEnum.CounterClockwise90 : PPDocumentOrientationEnum.Clockwise90);
        }

        private static PPOnDeviceDocumentClassificationResult Result(PPDocumentClassEnum type, PPDocumentOrientationEnum orientation)
        {
            return new PPOnDeviceDocumentClassificationResult(new[] { new PPDocumentClass(type) }, new[] { new PPDocumentOrientation(orientation) });
        }

        // The blank runs between the first and the last inked row (or column).
        private static int Gaps(int[] inkAt)
        {
            int gaps = 0;
            int last = Array.FindLastIndex(inkAt, n => n > 0);
            for (int i = Array.FindIndex(inkAt, n => n > 0) + 1; i <= last; i++)
            {
                gaps += inkAt[i] == 0 && inkAt[i - 1] > 0 ? 1 : 0;
            }
            return gaps;
        }

        private static double Middle(int[] inkAt)
        {
            return (Array.FindIndex(inkAt, n => n > 0) + Array.FindLastIndex(inkAt, n => n > 0)) / 2.0;
        }
    }
}
