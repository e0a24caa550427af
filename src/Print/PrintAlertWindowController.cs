/*
 * Window controller for the PrintAlertWindow nib, adding no behaviour of its own.
 */
using System;
using AppKit;
using Foundation;

namespace Print
{
    /// <summary>
    /// Registers the class under this name so the nib can instantiate it.
    /// </summary>
    [Register("PrintAlertWindowController")]
    public class PrintAlertWindowController : NSWindowController
    {
        #region Constructors
        public PrintAlertWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PrintAlertWindowController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public PrintAlertWindowController() : base("PrintAlertWindow")
        {
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
