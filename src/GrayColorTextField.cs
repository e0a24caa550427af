/*
 * Non-editable, borderless label that reapplies left alignment, the 14-point HPSimplified-Regular
 * font and grey (78, 78, 78) text just before each draw, so values set elsewhere are overwritten
 * at the next redraw.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

[Register("GrayColorTextField")]
public class GrayColorTextField : NSTextField
{

    public GrayColorTextField(IntPtr handle): base(handle) => Initialize();

    [Export("initWithCoder:")]
    public GrayColorTextField(NSCoder coder) : base(coder) => Initialize();
    void Initialize()
    {
    }

    public GrayColorTextField() => Initialize();

    public override void ViewWillDraw()
    {
        base.ViewWillDraw();
        this.Alignment = NSTextAlignment.Left;
        this.Font = NSFont.FromFontName("HPSimplified-Regular", 14);
        TextColor = NSColor.FromRgb(78, 78, 78);
        Bordered = false;
        Editable = false;
    }



}
