using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// The other actions of a page or dialog, such as Cancel.
    /// </summary>
    [Register("SecondaryButton")]
    public class SecondaryButton : NSButton
    {
        public SecondaryButton()
        {
        }

        public SecondaryButton(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecondaryButton(NSCoder coder) : base(coder)
        {
        }
    }
}
