// Stand-in for macOS AppKit: a transform of the drawing coordinates; nothing is drawn here, so it only
// keeps its translation and scale.
using System;
using Foundation;

namespace AppKit
{
    public class NSAffineTransform : NSObject
    {
        public nfloat TranslateX { get; private set; }

        public nfloat TranslateY { get; private set; }

        public nfloat ScaleX { get; private set; } = 1;

        public nfloat ScaleY { get; private set; } = 1;

        public void Translate(nfloat deltaX, nfloat deltaY)
        {
            TranslateX += deltaX * ScaleX;
            TranslateY += deltaY * ScaleY;
        }

        public void Scale(nfloat scaleX, nfloat scaleY)
        {
            ScaleX *= scaleX;
            ScaleY *= scaleY;
        }

        public void Concat()
        {
        }
    }
}
