/*
 * Borderless NSButton whose title uses a glyph font for its first character and a text font for
 * the rest, coloured by the shared mouse state. The mouse handlers record the latest enter, exit,
 * down or up event in the static mouseState and request a redraw. ViewWillDraw then picks the
 * title colour from that state and the Enabled flag, rebuilds the attributed title and replaces
 * the tracking area.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using Gotham_CustomControls;

/// <summary>
/// long grey button with icon and text.
/// </summary>
[Register("LongGreyButtonWithIconAndText")]
public class LongGreyButtonWithIconAndText : NSButton
{
    /// <summary>
    /// Static, so all instances of this button share one state, and an event on one button changes
    /// the colour every instance picks on its next draw.
    /// </summary>
    public static MouseState mouseState;

    public LongGreyButtonWithIconAndText() => Initialize();
    public LongGreyButtonWithIconAndText(CGRect frame) : base(frame) => Initialize();
    public LongGreyButtonWithIconAndText(IntPtr handle) : base(handle) => Initialize();

    [Export("initWithCoder:")]
    public LongGreyButtonWithIconAndText(NSCoder coder) : base(coder) => Initialize();

    NSTrackingArea trackingArea;

    void Initialize()
    {
    }
    public override void ViewDidMoveToSuperview()
    {
        base.ViewDidMoveToSuperview();
        // Resets the shared state whenever any instance is placed in a superview, so a press
        // recorded by another button does not colour this one's first draw.
        mouseState = MouseState.MouseNormal;
    }
    public override void ViewWillDraw ()
	{
        base.ViewWillDraw();
        // WantsLayer is set before Layer is read, so a layer is present on the first draw.
        WantsLayer = true;
        Layer.BackgroundColor = NSColor.Clear.CGColor;
		Bordered = false;
		var textColor = NSColor.FromRgb(78, 78, 78);
		// Only MouseDown gives the light grey (188, 188, 188) of a pressed button; every other
		// state keeps the dark grey, and a disabled button is light grey whatever the state.
		if (Enabled)
		{
			switch (mouseState)
			{
				case MouseState.MouseNormal:
					textColor = NSColor.FromRgb(78, 78, 78);
					break;
				case MouseState.MouseDown:
					textColor = NSColor.FromRgb(188, 188, 188);
					break;
				case MouseState.MouseEntered:
					textColor = NSColor.FromRgb(78, 78, 78);
					break;
				case MouseState.MouseExited:
					textColor = NSColor.FromRgb(78, 78, 78);
					break;
				case MouseState.MouseUp:
					textColor = NSColor.FromRgb(78, 78, 78);
					break;
			}
		}
		else
		{
			textColor = NSColor.FromRgb(188, 188, 188);
		}
		SetTitle(textColor);
		NSTrackingAreaOptions options = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveInKeyWindow;
		// The rectangle is copied from the layer frame, which is in the superview's coordinates. A
		// tracking area is added on every draw and the one from the previous draw is removed.
		NSTrackingArea tracker = new NSTrackingArea(new CGRect(Layer.Frame.Location.X, Layer.Frame.Location.Y, Layer.Frame.Width, Layer.Frame.Height), options, this.Self, null);
		if (trackingArea != null)
			this.RemoveTrackingArea(trackingArea);
		trackingArea = tracker;
		this.AddTrackingArea(tracker);
	}

    /// <summary>
    /// Does nothing for a null or empty title. For a title such as "XPrint" (length 6), character 0
    /// gets HPGlyph-Regular and range (1, 5) gets HPSimplified-Regular; a one-character title gives
    /// the empty range (1, 0). Colour and right alignment cover all six characters.
    /// </summary>
    private void SetTitle(NSColor textColor)
    {
        if (!string.IsNullOrEmpty(Title))
        {
            NSMutableAttributedString attrTitle = new NSMutableAttributedString(Title);
            int strLen = (int)attrTitle.Length;
            NSRange fontRange = new NSRange(0, strLen);
            NSRange glyphFontRange = new NSRange(0, 1);
            NSRange simplifiedFontRange = new NSRange(1, strLen - 1);
            attrTitle.ApplyFontTraits(NSFontTraitMask.Unbold, fontRange);
            attrTitle.AddAttribute(new NSString("NSFont"), NSFont.FromFontName("HPGlyph-Regular", 14), glyphFontRange);
            attrTitle.AddAttribute(new NSString("NSFont"), NSFont.FromFontName("HPSimplified-Regular", 14), simplifiedFontRange);
            attrTitle.AddAttribute(new NSString("NSColor"), textColor, fontRange);

            NSMutableParagraphStyle paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.Alignment = NSTextAlignment.Right;
            attrTitle.AddAttribute(new NSString("NSParagraphStyle"), paragraphStyle, fontRange);

            AttributedTitle = attrTitle;
        }
    }

    public override void MouseEntered(NSEvent theEvent)
    {
        // Each handler stores its state and asks for a redraw only when the state changes, then
        // passes the event on to NSButton.
        if (mouseState != MouseState.MouseEntered) 
        { 
            mouseState = MouseState.MouseEntered;
            NeedsDisplay = true;
        }
        base.MouseEntered(theEvent);
    }

    public override void MouseExited(NSEvent theEvent)
    {
        if (mouseState != MouseState.MouseExited) {
            mouseState = MouseState.MouseExited;
            NeedsDisplay = true;
        }
        base.MouseExited(theEvent);
    }

    public override void MouseDown(NSEvent theEvent)
    {
        if (mouseState != MouseState.MouseDown) { 
            mouseState = MouseState.MouseDown;
            NeedsDisplay = true;
        }
        base.MouseDown(theEvent);
    }

    public override void MouseUp(NSEvent theEvent)
    {
        if (mouseState != MouseState.MouseUp) { 
            mouseState = MouseState.MouseUp; 
            NeedsDisplay = true;
        }
        base.MouseUp(theEvent);
    }

}
