// Stand-in for macOS AppKit: a path; the stand-in's are rectangles, which it transforms and fills into the image whose
// focus is locked.
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace AppKit
{
    public class NSBezierPath : NSObject
    {
        private SKPoint[] _corners;

        private NSBezierPath(CGRect rect)
        {
            _corners = new[] { new SKPoint((float)rect.X, (float)rect.Y), new SKPoint((float)(rect.X + rect.Width), (float)rect.Y), new SKPoint((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)), new SKPoint((float)rect.X, (float)(rect.Y + rect.Height)) };
        }

        public static NSBezierPath FromRect(CGRect rect)
        {
            return new NSBezierPath(rect);
        }

        /// <summary>
        /// The smallest rectangle holding the path.
        /// </summary>
        public CGRect Bounds
        {
            get
            {
                var bounds = SKRect.Create(_corners[0], SKSize.Empty);
                foreach (var corner in _corners)
                {
                    bounds.Union(SKRect.Create(corner, SKSize.Empty));
                }
                return new CGRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            }
        }

        public void TransformUsingAffineTransform(NSAffineTransform transform)
        {
            _corners = transform.Matrix.MapPoints(_corners);
        }

        /// <summary>
        /// Fills the rectangle with the fill colour (NSColor.SetFill) in the image whose focus is locked.
        /// </summary>
        public static void FillRect(CGRect rect)
        {
            using (var canvas = NSImage.FocusedCanvas())
            using (var paint = new SKPaint { Color = NSColor.Fill })
            {
                canvas?.DrawRect(SKRect.Create((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height), paint);
            }
        }
    }
}
