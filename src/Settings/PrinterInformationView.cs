using System;
using AppKit;
using Foundation;

namespace Settings
{
    /// <summary>
    /// The printer information page's root view, as its interface file makes it. It has no layout or
    /// drawing of its own.
    /// </summary>
    [Register("PrinterInformationView")]
    public class PrinterInformationView : NSView
    {
        public PrinterInformationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PrinterInformationView(NSCoder coder) : base(coder)
        {
        }
    }
}
