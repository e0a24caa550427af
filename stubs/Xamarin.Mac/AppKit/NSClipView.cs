// Stand-in for macOS AppKit: the view of a scroll view that shows part of its document. Moving its bounds
// origin scrolls; a move posts NSView.BoundsChangedNotification from it. Animations end at once.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSClipView : NSView
    {
        public NSClipView()
        {
        }

        public NSClipView(CGRect frameRect)
            : base(frameRect)
        {
        }

        /// <summary>
        /// Where in the document its bounds start.
        /// </summary>
        public CGPoint BoundsOrigin { get; private set; }

        public NSClipView Animator => this;

        public void SetBoundsOrigin(CGPoint newOrigin)
        {
            if (newOrigin.X != BoundsOrigin.X || newOrigin.Y != BoundsOrigin.Y)
            {
                BoundsOrigin = newOrigin;
                NSNotificationCenter.DefaultCenter.PostNotificationName(BoundsChangedNotification, this);
            }
        }
    }
}
