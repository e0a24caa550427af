/*
 * Registers an NSButton subclass under the Objective-C name GreyButtonWithText. Its constructors
 * let it be created in code, from a native handle, or from a nib through initWithCoder.
 */
using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// A grey text button.
    /// </summary>
    [Register("GreyButtonWithText")]
    public class GreyButtonWithText : NSButton
    {
        public GreyButtonWithText()
        {
        }

        public GreyButtonWithText(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GreyButtonWithText(NSCoder coder) : base(coder)
        {
        }
    }
}
