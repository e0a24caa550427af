// Stand-in for macOS AppKit: a scroll view; everything of its document view is shown, there is no
// scrolling here.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSScrollView : NSView
    {
        private NSView _documentView;

        public NSScrollView()
        {
        }

        public NSScrollView(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSScrollView(IntPtr handle)
            : base(handle)
        {
        }

        public NSView DocumentView
        {
            get { return _documentView; }
            set
            {
                _documentView?.RemoveFromSuperview();
                _documentView = value;
                if (value != null)
                {
                    AddSubview(value);
                }
            }
        }

        public NSBorderType BorderType { get; set; }

        public NSClipView ContentView { get; } = new NSClipView();

        /// <summary>
        /// The part of the document shown: from the content view's bounds origin, its size.
        /// </summary>
        public CGRect DocumentVisibleRect => new CGRect(ContentView.BoundsOrigin.X, ContentView.BoundsOrigin.Y, Frame.Width, Frame.Height);
    }
}
