using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// The program's spinner, shown while a page waits for the printer.
    /// </summary>
    [Register("ProgressIndicator")]
    public class ProgressIndicator : NSProgressIndicator
    {
        public ProgressIndicator()
        {
        }

        public ProgressIndicator(IntPtr handle) : base(handle)
        {
        }
    }
}
