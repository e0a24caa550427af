/*
 * Registers ImportView under its Objective-C name, so a nib can create it as the root view that
 * the intro controller casts to; both constructors call an empty Initialize hook.
 */
using Foundation;
using System;
using AppKit;
using Gotham_Common;

namespace Scan
{
    [Register("ImportView")]
    public class ImportView : NSView
    {
        #region Constructors

        public ImportView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ImportView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {

        }

        #endregion



    }
}
