// Stand-in for macOS AppKit: a text field, editable or a label. Changed runs when the user types into it
// (the stand-in screen's type).
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSTextField : NSControl
    {
        public NSTextField()
        {
        }

        public NSTextField(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSTextField(IntPtr handle)
            : base(handle)
        {
        }

        public NSTextField(NSCoder coder)
        {
        }

        public static NSTextField CreateLabel(string stringValue)
        {
            return new NSTextField { StringValue = stringValue ?? string.Empty, Editable = false, Bordered = false, DrawsBackground = false };
        }

        public event EventHandler Changed;

        public event EventHandler EditingEnded;

        public bool Editable { get; set; } = true;

        public bool Selectable { get; set; } = true;

        public bool Bordered { get; set; } = true;

        public bool DrawsBackground { get; set; } = true;

        public NSColor TextColor { get; set; }

        public NSColor BackgroundColor { get; set; }

        public string PlaceholderString { get; set; }

        public override string ScreenKind => Editable ? "field" : "label";

        public override string ScreenText => StringValue;

        /// <summary>
        /// The user types the text: it replaces the value, then Changed and EditingEnded run.
        /// </summary>
        internal void Type(string text)
        {
            StringValue = text;
            Changed?.Invoke(this, EventArgs.Empty);
            EditingEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
