// Stand-in for macOS AppKit: a window controller. Loading its window from a nib makes the window, fills
// the controller's outlets into it, then runs AwakeFromNib and WindowDidLoad.
using System;
using Foundation;

namespace AppKit
{
    public class NSWindowController : NSResponder
    {
        private NSWindow _window;

        public NSWindowController()
        {
        }

        public NSWindowController(IntPtr handle)
            : base(handle)
        {
        }

        public NSWindowController(NSCoder coder)
        {
        }

        public NSWindowController(string windowNibName)
        {
            WindowNibName = windowNibName;
        }

        public NSWindowController(NSWindow window)
        {
            Window = window;
        }

        public string WindowNibName { get; }

        public NSWindow Window
        {
            get
            {
                if (_window == null)
                {
                    // Whatever WindowNibName is, this stub makes a new empty window, unlike
                    // AppKit, which loads the window from the named nib.
                    Window = new NSWindow();
                    NibLoader.FillOutlets(this, _window.ContentView);
                    AwakeFromNib();
                    WindowDidLoad();
                }
                return _window;
            }
            set
            {
                _window = value;
                if (value != null)
                {
                    value.WindowController = this;
                }
            }
        }

        public NSViewController ContentViewController
        {
            get { return Window.ContentViewController; }
            set { Window.ContentViewController = value; }
        }

        public virtual void AwakeFromNib()
        {
        }

        public virtual void WindowDidLoad()
        {
        }

        public virtual void ShowWindow(NSObject sender)
        {
            Window.MakeKeyAndOrderFront(sender);
        }

        public virtual void Close()
        {
            _window?.Close();
        }
    }
}
