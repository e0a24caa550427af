// Stand-in for macOS ImageKit: a view that shows an image turned by its rotation angle (radians,
// counter-clockwise); Image is the image as shown, turned, on a transparent ground where the turn leaves
// corners.
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using SkiaSharp;

namespace ImageKit
{
    public class IKImageView : NSView
    {
        private CGImage _image;

        public nfloat RotationAngle { get; set; }

        public CGImage Image
        {
            get
            {
                if (_image == null)
                {
                    return null;
                }
                double angle = RotationAngle;
                var cos = Math.Round(Math.Abs(Math.Cos(angle)), 9);
                var sin = Math.Round(Math.Abs(Math.Sin(angle)), 9);
                int w = (int)_image.Width, h = (int)_image.Height;
                var turned = new SKBitmap(new SKImageInfo((int)Math.Round(w * cos + h * sin), (int)Math.Round(w * sin + h * cos), SKColorType.Rgba8888, SKAlphaType.Premul));
                turned.Erase(SKColors.Transparent);
                using (var canvas = new SKCanvas(turned))
                {
                    // The screen's y axis points down, so a counter-clockwise turn is a negative one.
                    canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                    canvas.RotateRadians((float)-angle);
                    _image.Draw(canvas, null, SKRect.Create(-w / 2f, -h / 2f, w, h));
                }
                return new CGImage(turned);
            }
        }

        public void SetImageimageProperties(CGImage image, NSDictionary metaData)
        {
            _image = image;
        }
    }
}
