// Stand-in for macOS CoreGraphics: a size, Width and Height in points.
using System;

namespace CoreGraphics
{
    public struct CGSize : IEquatable<CGSize>
    {
        public static readonly CGSize Empty;

        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public CGSize(double width, double height)
            : this((nfloat)width, (nfloat)height)
        {
        }

        public nfloat Width { get; set; }

        public nfloat Height { get; set; }

        public static bool operator ==(CGSize left, CGSize right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CGSize left, CGSize right)
        {
            return !left.Equals(right);
        }

        public bool Equals(CGSize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is CGSize other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Width, Height);
        }
    

        public static explicit operator System.Drawing.SizeF(CGSize size)
        {
            return new System.Drawing.SizeF((float)size.Width, (float)size.Height);
        }
}
}
