// Stand-in for macOS CoreGraphics: a colour space; the stand-in's bitmaps are all RGB.
using System;

namespace CoreGraphics
{
    public class CGColorSpace : IDisposable
    {
        private CGColorSpace()
        {
        }

        public static CGColorSpace CreateGenericRgb()
        {
            return new CGColorSpace();
        }

        public void Dispose()
        {
        }
    

        /// <summary>
        /// Grey: a context of it keeps the brightness of what is drawn.
        /// </summary>
        public static CGColorSpace CreateDeviceGray()
        {
            return new CGColorSpace { IsGray = true };
        }

        internal bool IsGray { get; private set; }
}
}
