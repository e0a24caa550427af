// Stand-in for macOS CoreGraphics: a colour by its red, green, blue and alpha parts (0 to 1).
using System;

namespace CoreGraphics
{
    public class CGColor
    {
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            Components = new[] { red, green, blue, alpha };
        }

        public nfloat[] Components { get; }

        public nfloat Alpha => Components[3];
    }
}
