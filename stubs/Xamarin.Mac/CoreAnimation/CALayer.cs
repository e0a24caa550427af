// Stand-in for macOS CoreAnimation: the layer behind a view; it keeps what is set on it.
using System;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    public class CALayer : NSObject
    {
        public CGColor BackgroundColor { get; set; }

        public nfloat CornerRadius { get; set; }

        public bool MasksToBounds { get; set; }

        public CGRect Frame { get; set; }
    }
}
