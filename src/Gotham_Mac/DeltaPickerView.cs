/*
 * Empty NSView subclass registered as DeltaPickerView so nib files can create it; both the
 * native-handle and nib-decoding constructors run Initialize, which does nothing.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using Gotham_Mac;

namespace Gotham_Mac
{
    [Register ("DeltaPickerView")]
    public class DeltaPickerView : NSView
    {
        #region Constructors
        public DeltaPickerView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export("initWithCoder:")]
        public DeltaPickerView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        void Initialize ()
        {
        }
        #endregion
    }
}
