/*
 * A bare NSView registered under the name PrinterReportsView so that nib and storyboard files can
 * create it by name; both constructors call an empty Initialize.
 */
using System;
using AppKit;
using Foundation;
using IXVEVO.ExtensionsVm.PrinterInformation;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;

namespace Settings
{
    [Register ("PrinterReportsView")]
    public class PrinterReportsView : NSView
    {
        public PrinterReportsView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public PrinterReportsView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }

        /// <summary>
        /// Adds nothing after the base nib wake-up.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
        }
    }
}
