/*
 * Registers an NSButton subclass under the Objective-C name BlueButtonWithText. Its constructors
 * let it be created in code, from a native handle, or from a nib through initWithCoder.
 */
using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// A blue text button.
    /// </summary>
    [Register("BlueButtonWithText")]
    public class BlueButtonWithText : NSButton
    {
        public BlueButtonWithText()
        {
        }

        public BlueButtonWithText(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BlueButtonWithText(NSCoder coder) : base(coder)
        {
        }
    }
}
