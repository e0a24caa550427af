// Stand-in for macOS AppKit: a control. Activated runs when the user acts on it (the stand-in screen's
// click, choose or type), unless it is disabled.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSControl : NSView
    {
        public NSControl()
        {
        }

        public NSControl(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSControl(IntPtr handle)
            : base(handle)
        {
        }

        public NSControl(NSCoder coder)
        {
        }

        public event EventHandler Activated;

        public bool Enabled { get; set; } = true;

        public virtual string StringValue { get; set; } = string.Empty;

        public NSFont Font { get; set; }

        public NSTextAlignment Alignment { get; set; }

        public void PerformClick(NSObject sender)
        {
            if (Enabled)
            {
                OnActivated();
            }
        }

        internal virtual void OnActivated()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
    

        /// <summary>
        /// Fits the control to its content; the stand-in's controls have no drawn size to fit, so the
        /// frame stays as it is.
        /// </summary>
        public virtual void SizeToFit()
        {
        }
}
}
