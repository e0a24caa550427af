// Stand-in for macOS AppKit: a menu item; Activated runs when it is chosen.
using System;
using Foundation;

namespace AppKit
{
    public class NSMenuItem : NSObject
    {
        public NSMenuItem()
        {
        }

        public NSMenuItem(string title)
        {
            Title = title;
        }

        public NSMenuItem(string title, EventHandler handler)
            : this(title)
        {
            Activated += handler;
        }

        public event EventHandler Activated;

        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Kept as set here, whereas AppKit's menus by default set it themselves by validating the
        /// item.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public bool Hidden { get; set; }

        public NSMenu Submenu { get; set; }

        public NSCellStateValue State { get; set; }

        internal void Click()
        {
            if (Enabled)
            {
                Activated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
