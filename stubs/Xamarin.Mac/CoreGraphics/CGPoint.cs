// Stand-in for macOS CoreGraphics: a point, X and Y in points.
using System;

namespace CoreGraphics
{
    public struct CGPoint
    {
        public static readonly CGPoint Empty;

        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        public CGPoint(double x, double y)
            : this((nfloat)x, (nfloat)y)
        {
        }

        public nfloat X { get; set; }

        public nfloat Y { get; set; }
    }
}
