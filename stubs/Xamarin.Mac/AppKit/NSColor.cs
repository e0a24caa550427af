// Stand-in for macOS AppKit: a colour by its red, green, blue and alpha parts.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSColor : NSObject
    {
        private NSColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            CGColor = new CGColor(red, green, blue, alpha);
        }

        public static NSColor White => new NSColor(1, 1, 1, 1);

        public static NSColor Black => new NSColor(0, 0, 0, 1);

        public static NSColor Gray => new NSColor(0.5f, 0.5f, 0.5f, 1);

        public static NSColor Clear => new NSColor(0, 0, 0, 0);

        public CGColor CGColor { get; }

        /// <summary>
        /// The parts from 0 to 1.
        /// </summary>
        public static NSColor FromRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            return new NSColor(red, green, blue, alpha);
        }

        /// <summary>
        /// The parts from 0 to 255.
        /// </summary>
        public static NSColor FromRgb(int red, int green, int blue)
        {
            return new NSColor(red / 255f, green / 255f, blue / 255f, 1);
        }
    

        [ThreadStatic]
        private static NSColor _fill;

        /// <summary>
        /// The colour NSBezierPath fills with; black until one is set.
        /// </summary>
        internal static SkiaSharp.SKColor Fill => (_fill ?? Black).SkColor;

        private SkiaSharp.SKColor SkColor => new SkiaSharp.SKColor((byte)(CGColor.Components[0] * 255), (byte)(CGColor.Components[1] * 255), (byte)(CGColor.Components[2] * 255), (byte)(CGColor.Alpha * 255));

        /// <summary>
        /// Makes the colour the one paths are filled with.
        /// </summary>
        public void SetFill()
        {
            _fill = this;
        }
}
}
