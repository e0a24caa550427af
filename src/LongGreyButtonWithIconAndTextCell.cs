/*
 * NSButtonCell subclass registered under its class name for use from Interface Builder files; its
 * constructors and Highlight override only forward to the base class, so it draws and highlights
 * as NSButtonCell does.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

/// <summary>
/// long grey button with icon and text cell.
/// </summary>
[Register("LongGreyButtonWithIconAndTextCell")]
public class LongGreyButtonWithIconAndTextCell : NSButtonCell
{
    public LongGreyButtonWithIconAndTextCell()
    {
    }
    public LongGreyButtonWithIconAndTextCell(IntPtr handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public LongGreyButtonWithIconAndTextCell(NSCoder coder) : base(coder)
    {
    }
    public override void Highlight(bool highlight, CGRect withFrame, NSView inView)
    {
        base.Highlight(highlight, withFrame, inView);
    }
}
