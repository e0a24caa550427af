// Stand-in for macOS AppKit: the cell that draws a button; nothing is drawn here.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSButtonCell : NSObject
    {
        public NSButtonCell()
        {
        }

        public NSButtonCell(IntPtr handle)
            : base(handle)
        {
        }

        public NSButtonCell(NSCoder coder)
        {
        }

        public virtual void Highlight(bool flag, CGRect withFrame, NSView inView)
        {
        }
    }
}
