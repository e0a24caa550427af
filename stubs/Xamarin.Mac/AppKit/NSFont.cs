// Stand-in for macOS AppKit: a font by name and size; every name is taken, there are no font files here.
using System;
using Foundation;

namespace AppKit
{
    public class NSFont : NSObject
    {
        private NSFont(string name, nfloat size)
        {
            FontName = name;
            PointSize = size;
        }

        public string FontName { get; }

        public nfloat PointSize { get; }

        public static NSFont FromFontName(string fontName, nfloat fontSize)
        {
            return new NSFont(fontName, fontSize);
        }
    }
}
