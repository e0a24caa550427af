using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// The main action of a page or dialog.
    /// </summary>
    [Register("PrimaryButton")]
    public class PrimaryButton : NSButton
    {
        public PrimaryButton()
        {
        }

        public PrimaryButton(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PrimaryButton(NSCoder coder) : base(coder)
        {
        }
    }
}
