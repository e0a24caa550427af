/*
 * Registers an NSSegmentedControl subclass as NonGradientSegmentedControl, which can be created in
 * code or from a native handle.
 */
using System;
using AppKit;
using Foundation;

namespace Gotham_CustomControls
{
    /// <summary>
    /// A segmented control drawn flat.
    /// </summary>
    [Register("NonGradientSegmentedControl")]
    public class NonGradientSegmentedControl : NSSegmentedControl
    {
        public NonGradientSegmentedControl()
        {
        }

        public NonGradientSegmentedControl(IntPtr handle) : base(handle)
        {
        }
    }
}
