/*
 * Layer-backed view that acts as a hover and press highlight: it follows the mouse through a
 * tracking area renewed on each draw, and its mouse handlers set the layer background to light
 * grey on hover, a darker grey on press, and clear on exit or release.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

/// <summary>
/// Sort custom view.
/// </summary>
[Register("SortCustomView")]
public class SortCustomView : NSView
{
    /// <summary>
    /// Only this constructor sets WantsLayer; the mouse handlers write to Layer, which needs a
    /// layer to exist.
    /// </summary>
    public SortCustomView(CGRect frame,CGRect innerRect) : base(frame)
    {
        Frame = frame;
        WantsLayer = true;
    }
    //Called when created from unmanaged code
    public SortCustomView(IntPtr handle) : base(handle)
    {
        Initialize();
    }
    //Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public SortCustomView(NSCoder coder) : base(coder)
    {
        Initialize();
    }
    NSTrackingArea trackingArea;
    void Initialize()
    {
    }
    public override void DrawRect(CGRect dirtyRect){
        base.DrawRect(dirtyRect);
        // Each redraw adds another tracking area and removes the one from the previous draw.
        NSTrackingAreaOptions options = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveInKeyWindow;
        // Frame is in the superview's coordinates, but with InVisibleRect AppKit ignores the
        // rectangle and follows the view's visible area.
        NSTrackingArea tracker = new NSTrackingArea(this.Frame, options, this.Self, null);
        if (trackingArea != null)
            this.RemoveTrackingArea(trackingArea);
        trackingArea = tracker;
        this.AddTrackingArea(tracker);
    }
    public override void MouseEntered(NSEvent theEvent)
    {
        base.MouseEntered(theEvent);
        Layer.BackgroundColor = NSColor.FromRgb(237, 237, 242).CGColor;
    }
    public override void MouseExited(NSEvent theEvent)
    {
        base.MouseExited(theEvent);
        Layer.BackgroundColor = NSColor.Clear.CGColor;
    }
    public override void MouseDown(NSEvent theEvent)
    {
        base.MouseDown(theEvent);
        Layer.BackgroundColor = NSColor.FromRgb(209, 209, 214).CGColor;
    }
    public override void MouseUp(NSEvent theEvent)
    {
        base.MouseUp(theEvent);
        Layer.BackgroundColor = NSColor.Clear.CGColor;
    }
}
