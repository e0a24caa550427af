// Stand-in for macOS AppKit: an object that takes mouse and keyboard events. There is no mouse here, so
// the events come only from the program itself.
using System;
using Foundation;

namespace AppKit
{
    public class NSResponder : NSObject
    {
        public NSResponder()
        {
        }

        public NSResponder(IntPtr handle)
            : base(handle)
        {
        }

        public virtual bool BecomeFirstResponder()
        {
            return true;
        }

        public virtual void MouseDown(NSEvent theEvent)
        {
        }

        public virtual void MouseUp(NSEvent theEvent)
        {
        }

        public virtual void MouseEntered(NSEvent theEvent)
        {
        }

        public virtual void MouseExited(NSEvent theEvent)
        {
        }
    }
}
