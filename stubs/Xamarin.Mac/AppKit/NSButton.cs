// Stand-in for macOS AppKit: a push button, check box or radio button. Clicking a check box flips its
// State, clicking a radio button turns it on, before Activated runs.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSButton : NSControl
    {
        private string _title = string.Empty;
        private NSAttributedString _attributedTitle;

        public NSButton()
        {
        }

        public NSButton(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSButton(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// The coder is ignored in this stub, so the button starts with default values, unlike
        /// AppKit, which restores the button's state from the archive.
        /// </summary>
        public NSButton(NSCoder coder)
        {
        }

        public static NSButton CreateButton(string title, Action action)
        {
            var button = new NSButton { Title = title };
            button.Activated += (s, e) => action();
            return button;
        }

        public static NSButton CreateCheckbox(string title, Action action)
        {
            var button = CreateButton(title, action);
            button.SetButtonType(NSButtonType.Switch);
            return button;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                _attributedTitle = null;
            }
        }

        public NSAttributedString AttributedTitle
        {
            get { return _attributedTitle ?? new NSAttributedString(_title); }
            set
            {
                _attributedTitle = value;
                _title = value?.Value ?? string.Empty;
            }
        }

        public bool Bordered { get; set; } = true;

        public NSImage Image { get; set; }

        public NSCellStateValue State { get; set; }

        public NSButtonType ButtonType { get; private set; }

        public override string ScreenKind => ButtonType == NSButtonType.Switch ? "checkbox" : ButtonType == NSButtonType.Radio ? "radio" : "button";

        public override string ScreenText
        {
            get
            {
                var on = State == NSCellStateValue.On;
                switch (ButtonType)
                {
                    case NSButtonType.Switch:
                        return (on ? "[x] " : "[ ] ") + Title;
                    case NSButtonType.Radio:
                        return (on ? "(o) " : "( ) ") + Title;
                    default:
                        return Title;
                }
            }
        }

        public void SetButtonType(NSButtonType aType)
        {
            ButtonType = aType;
        }

        internal override void OnActivated()
        {
            if (ButtonType == NSButtonType.Switch)
            {
                State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            }
            else if (ButtonType == NSButtonType.Radio)
            {
                State = NSCellStateValue.On;
            }
            base.OnActivated();
        }
    }
}
