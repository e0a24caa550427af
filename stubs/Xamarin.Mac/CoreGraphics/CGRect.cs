// Stand-in for macOS CoreGraphics: a rectangle, an origin (Location) and a Size in points.
using System;

namespace CoreGraphics
{
    public struct CGRect
    {
        public static readonly CGRect Empty;

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public CGRect(double x, double y, double width, double height)
            : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
        {
        }

        public CGRect(CGPoint location, CGSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public nfloat X { get; set; }

        public nfloat Y { get; set; }

        public nfloat Width { get; set; }

        public nfloat Height { get; set; }

        public CGPoint Location
        {
            get
            {
                return new CGPoint(X, Y);
            }
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public CGSize Size
        {
            get
            {
                return new CGSize(Width, Height);
            }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        /// <summary>
        /// Whether the rectangle has no area.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        /// <summary>
        /// A rectangle with no width or height never intersects here. Xamarin.Mac's CGRect only
        /// compares the edges, so there a zero-width rectangle lying inside another does intersect
        /// it.
        /// </summary>
        public bool IntersectsWith(CGRect rect)
        {
            return !IsEmpty && !rect.IsEmpty && X < rect.X + rect.Width && rect.X < X + Width && Y < rect.Y + rect.Height && rect.Y < Y + Height;
        }

        /// <summary>
        /// Becomes the part it shares with the rectangle (Empty where they do not meet).
        /// </summary>
        public void Intersect(CGRect rect)
        {
            if (!IntersectsWith(rect))
            {
                this = Empty;
                return;
            }
            var left = X > rect.X ? X : rect.X;
            var bottom = Y > rect.Y ? Y : rect.Y;
            var right = X + Width < rect.X + rect.Width ? X + Width : rect.X + rect.Width;
            var top = Y + Height < rect.Y + rect.Height ? Y + Height : rect.Y + rect.Height;
            this = new CGRect(left, bottom, right - left, top - bottom);
        }
    

        public static implicit operator CGRect(System.Drawing.RectangleF rect)
        {
            return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        }
}
}
