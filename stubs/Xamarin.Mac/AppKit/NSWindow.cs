// Stand-in for macOS AppKit: a window with its content and toolbar. A shown window is in front until it
// closes; the content controller gets its appear and disappear calls as the window shows, changes or
// closes it.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSWindow : NSResponder
    {
        public static readonly NSString WillCloseNotification = new NSString("NSWindowWillCloseNotification");

        private NSView _contentView;
        private NSViewController _contentViewController;

        public NSWindow()
        {
            ContentView = new NSView();
        }

        /// <summary>
        /// bufferingType and deferCreation are ignored in this stub, unlike AppKit, which uses them
        /// when it creates the window.
        /// </summary>
        public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation)
        {
            ContentView = new NSView(contentRect);
            StyleMask = aStyle;
        }

        public string Title { get; set; } = string.Empty;

        public NSWindowStyle StyleMask { get; set; }

        public NSWindowTitleVisibility TitleVisibility { get; set; }

        public bool MovableByWindowBackground { get; set; }

        public bool TitlebarAppearsTransparent { get; set; }

        public NSColor BackgroundColor { get; set; }

        public bool IsOpaque { get; set; } = true;

        public NSWindowLevel Level { get; set; }

        public NSToolbar Toolbar { get; set; }

        public NSWindowController WindowController { get; internal set; }

        public bool IsVisible { get; private set; }

        public NSView ContentView
        {
            get { return _contentView; }
            set
            {
                if (_contentView != null)
                {
                    _contentView._window = null;
                }
                _contentView = value;
                if (value != null)
                {
                    value._window = this;
                }
            }
        }

        public NSViewController ContentViewController
        {
            get { return _contentViewController; }
            set
            {
                var old = _contentViewController;
                if (IsVisible)
                {
                    old?.SendWillDisappear();
                }
                _contentViewController = value;
                ContentView = value?.View ?? new NSView();
                if (IsVisible)
                {
                    old?.SendDidDisappear();
                    value?.SendWillAppear();
                    value?.SendDidAppear();
                }
            }
        }

        /// <summary>
        /// The frame in this stub is the content view's frame, unlike AppKit, where a window's
        /// frame also takes in its title bar and borders.
        /// </summary>
        public CGRect Frame => ContentView.Frame;

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            // In this stub, ordering a window front again when it is already shown does nothing,
            // unlike AppKit, which brings it in front of the others again.
            if (!IsVisible)
            {
                IsVisible = true;
                NSApplication.SharedApplication.AddWindow(this);
                _contentViewController?.SendWillAppear();
                _contentViewController?.SendDidAppear();
            }
        }

        /// <summary>
        /// This does nothing in this stub, unlike AppKit, which moves the window near the center of
        /// its screen.
        /// </summary>
        public void Center()
        {
        }

        public virtual void Close()
        {
            if (IsVisible)
            {
                NSNotificationCenter.DefaultCenter.PostNotificationName(WillCloseNotification, this);
                _contentViewController?.SendWillDisappear();
                IsVisible = false;
                NSApplication.SharedApplication.RemoveWindow(this);
                _contentViewController?.SendDidDisappear();
            }
        }

        public void PerformClose(NSObject sender)
        {
            // This closes at once in this stub, unlike AppKit, which acts as a click on the close
            // button and so does not close when the window has no close button or its delegate
            // refuses.
            Close();
        }
    

        /// <summary>
        /// The title bar's button of the kind (a button of the window's own, hidden or not).
        /// </summary>
        public NSButton StandardWindowButton(NSWindowButton button)
        {
            // In this stub a button is made for any kind, even for a window that lacks that
            // button, unlike AppKit, which gives null then.
            if (!_standardButtons.TryGetValue(button, out var control))
            {
                control = new NSButton { Identifier = button.ToString() };
                _standardButtons[button] = control;
            }
            return control;
        }

        private readonly System.Collections.Generic.Dictionary<NSWindowButton, NSButton> _standardButtons = new System.Collections.Generic.Dictionary<NSWindowButton, NSButton>();
}
}
