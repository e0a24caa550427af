// Stand-in for macOS AppKit: an item of a toolbar; Activated runs when it is clicked.
using System;
using Foundation;

namespace AppKit
{
    public class NSToolbarItem : NSObject
    {
        public NSToolbarItem(string itemIdentifier)
        {
            Identifier = itemIdentifier;
        }

        public event EventHandler Activated;

        public string Identifier { get; }

        public string Label { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        internal void Click()
        {
            if (Enabled)
            {
                Activated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
