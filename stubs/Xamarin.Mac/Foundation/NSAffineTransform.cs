// Stand-in for macOS Foundation: a transform of the drawing coordinates (translation, scale, rotation). Concat
// sets it on the drawing of the image whose focus is locked, in AppKit's coordinates (origin at the bottom left).
using System;
using SkiaSharp;

namespace Foundation
{
    public class NSAffineTransform : NSObject
    {
        public nfloat ScaleX => Matrix.ScaleX;

        public nfloat ScaleY => Matrix.ScaleY;

        /// <summary>
        /// The transform, points as columns: each change applies before the ones made earlier.
        /// </summary>
        internal SKMatrix Matrix { get; private set; } = SKMatrix.Identity;

        public void Translate(nfloat deltaX, nfloat deltaY)
        {
            Matrix = Matrix.PreConcat(SKMatrix.CreateTranslation((float)deltaX, (float)deltaY));
        }

        public void Scale(nfloat scaleX, nfloat scaleY)
        {
            Matrix = Matrix.PreConcat(SKMatrix.CreateScale((float)scaleX, (float)scaleY));
        }

        /// <summary>
        /// Turns anticlockwise by the angle.
        /// </summary>
        public void RotateByDegrees(nfloat angle)
        {
            Matrix = Matrix.PreConcat(SKMatrix.CreateRotationDegrees((float)angle));
        }

        /// <summary>
        /// Applies the transform to what is drawn next into the image whose focus is locked.
        /// </summary>
        public void Concat()
        {
            AppKit.NSImage.Transform = AppKit.NSImage.Transform.PreConcat(Matrix);
        }
    }
}
