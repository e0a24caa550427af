using System;
using System.IO;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using PepperSDK;
using SkiaSharp;
using Xunit;

namespace Gotham_Mac.Tests.NativeLibraries
{
    /// <summary>
    /// The on-device classification of scanned images, queued as PepperTools queues it.
    /// </summary>
    public class DocumentClassificationTests
    {
        [Fact]
        public async Task PagesAndPhotosAreClassifiedWithTheirOrientations()
        {
            using (var page = Page())
            using (var turned = TurnedClockwise(page))
            using (var photo = LandscapePhoto())
            {
                var upright = await Classify(page);
                Assert.Equal(PPDocumentClassEnum.GeneralDocument, upright.Classes[0].Type);
                Assert.Equal(PPDocumentOrientationEnum.Standard, upright.Orientations[0].Type);

                var quarter = await Classify(turned);
                Assert.Equal(PPDocumentClassEnum.GeneralDocument, quarter.Classes[0].Type);
                Assert.Equal(PPDocumentOrientationEnum.Clockwise90, quarter.Orientations[0].Type);

                var landscape = await Classify(photo);
                Assert.Equal(PPDocumentClassEnum.Photo, landscape.Classes[0].Type);
                Assert.Equal(PPDocumentOrientationEnum.Standard, landscape.Orientations[0].Type);
            }
        }

        private static async Task<PPOnDeviceDocumentClassificationResult> Classify(SKBitmap bitmap)
        {
            NSImage image;
            using (var stream = new MemoryStream())
            {
                bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 90);
                stream.Seek(0, SeekOrigin.Begin);
                image = NSImage.FromStream(stream);
            }
            var task = new PPOnDeviceDocumentClassificationTask(image);
            var done = new TaskCompletionSource<PPOnDeviceDocumentClassificationResult>();
            task.TaskCompletion += (result, error) => done.SetResult(result);
            new NSOperationQueue().AddOperation(task);
            return await done.Task;
        }

        // A white letter page with lines of words from the left margin to ragged ends.
        private static SKBitmap Page()
        {
            var page = new SKBitmap(850, 1100);
            using (var canvas = new SKCanvas(page))
            using (var ink = new SKPaint { Color = new SKColor(30, 30, 30) })
            {
                canvas.Clear(SKColors.White);
                var random = new Random(7);
                for (int y = 100; y < 1000; y += 28)
                {
                    int end = random.Next(450, 770);
                    for (int x = 80; x < end; x += 12)
                    {
                        int word = Math.Min(random.Next(20, 90), end - x);
                        canvas.DrawRect(x, y, word, 12, ink);
                        x += word;
                    }
                }
            }
            return page;
        }

        private static SKBitmap TurnedClockwise(SKBitmap page)
        {
            var turned = new SKBitmap(page.Height, page.Width);
            using (var canvas = new SKCanvas(turned))
            {
                canvas.Translate(page.Height, 0);
                canvas.RotateDegrees(90);
                canvas.DrawBitmap(page, 0, 0);
            }
            return turned;
        }

        // Blue sky with a sun above green land.
        private static SKBitmap LandscapePhoto()
        {
            var photo = new SKBitmap(1200, 800);
            var skyColours = new[] { new SKColor(160, 205, 250), new SKColor(90, 150, 220) };
            using (var canvas = new SKCanvas(photo))
            using (var sky = new SKPaint { Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 500), skyColours, SKShaderTileMode.Clamp) })
            using (var sun = new SKPaint { Color = new SKColor(255, 230, 120) })
            using (var land = new SKPaint { Color = new SKColor(60, 120, 40) })
            {
                canvas.DrawRect(0, 0, 1200, 500, sky);
                canvas.DrawCircle(900, 150, 60, sun);
                canvas.DrawRect(0, 500, 1200, 300, land);
            }
            return photo;
        }
    }
}
