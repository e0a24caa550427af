using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// Text that acts as a link when clicked.
    /// </summary>
    [Register("HyperLinkText")]
    public class HyperLinkText : NSButton
    {
        public HyperLinkText()
        {
        }

        public HyperLinkText(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HyperLinkText(NSCoder coder) : base(coder)
        {
        }
    }
}
