// Stand-in for macOS AppKit: a view, a rectangle of a window with its subviews. It keeps what is set on
// it; the stand-in screen shows the visible views of the frontmost window, each by ScreenKind and
// ScreenText.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSView : NSResponder
    {
        private readonly List<NSView> _subviews = new List<NSView>();
        private readonly List<NSTrackingArea> _trackingAreas = new List<NSTrackingArea>();
        private CALayer _layer;

        public NSView()
        {
        }

        public NSView(CGRect frameRect)
        {
            Frame = frameRect;
        }

        public NSView(IntPtr handle)
            : base(handle)
        {
        }

        public NSView(NSCoder coder)
        {
        }

        public virtual CGRect Frame { get; set; }

        public CGRect Bounds
        {
            get { return new CGRect(0, 0, Frame.Width, Frame.Height); }
            set { Frame = new CGRect(Frame.X, Frame.Y, value.Width, value.Height); }
        }

        /// <summary>
        /// The outlet name or identifier the stand-in screen shows the view by.
        /// </summary>
        public string Identifier { get; set; }

        public virtual bool Hidden { get; set; }

        public nfloat AlphaValue { get; set; } = 1;

        public bool WantsLayer { get; set; }

        /// <summary>
        /// There is no drawing here, so every view has a layer to keep its settings.
        /// </summary>
        public CALayer Layer
        {
            get { return _layer ?? (_layer = new CALayer { Frame = Frame }); }
            set { _layer = value; }
        }

        public bool NeedsDisplay { get; set; }

        public string ToolTip { get; set; }

        public NSView Superview { get; private set; }

        public NSView[] Subviews => _subviews.ToArray();

        public NSWindow Window => Superview?.Window ?? _window;

        internal NSWindow _window;

        /// <summary>
        /// What the stand-in screen calls the view (its kind), and the text it shows of it.
        /// </summary>
        public virtual string ScreenKind => "view";

        public virtual string ScreenText => null;

        public virtual void AddSubview(NSView aView)
        {
            aView.RemoveFromSuperview();
            _subviews.Add(aView);
            aView.Superview = this;
            aView.ViewDidMoveToSuperview();
        }

        public virtual void RemoveFromSuperview()
        {
            if (Superview != null)
            {
                Superview._subviews.Remove(this);
                Superview = null;
            }
        }

        public virtual void ViewDidMoveToSuperview()
        {
        }

        public virtual void ViewWillDraw()
        {
        }

        public virtual void DrawRect(CGRect dirtyRect)
        {
        }

        public void LayoutSubtreeIfNeeded()
        {
        }

        public void AddTrackingArea(NSTrackingArea trackingArea)
        {
            _trackingAreas.Add(trackingArea);
        }

        public void RemoveTrackingArea(NSTrackingArea trackingArea)
        {
            _trackingAreas.Remove(trackingArea);
        }

        /// <summary>
        /// This view and its visible subviews, depth first.
        /// </summary>
        internal IEnumerable<NSView> VisibleTree()
        {
            if (Hidden)
            {
                return Enumerable.Empty<NSView>();
            }
            return new[] { this }.Concat(_subviews.SelectMany(v => v.VisibleTree()));
        }

        /// <summary>
        /// Called once the view is loaded from an interface file.
        /// </summary>
        public virtual void AwakeFromNib()
        {
        }

        public static readonly NSString BoundsChangedNotification = new NSString("NSViewBoundsDidChangeNotification");

        /// <summary>
        /// A bitmap to cache the view's drawing in; there is no drawing here, so it only has the
        /// rectangle's size.
        /// </summary>
        public NSBitmapImageRep BitmapImageRepForCachingDisplayInRect(CGRect rect)
        {
            return new NSBitmapImageRep { Size = new CGSize(rect.Width, rect.Height) };
        }

        public void CacheDisplay(CGRect rect, NSBitmapImageRep bitmapImageRep)
        {
        }
    }
}
