// Stand-in for macOS AppKit: a window's toolbar, a row of items.
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public class NSToolbar : NSObject
    {
        private readonly List<NSToolbarItem> _items = new List<NSToolbarItem>();

        public NSToolbar(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public NSToolbarItem[] Items => _items.ToArray();

        /// <summary>
        /// This takes the item itself, whereas AppKit asks the toolbar's delegate to make it from
        /// an identifier.
        /// </summary>
        public void InsertItem(NSToolbarItem item, nint index)
        {
            _items.Insert((int)index, item);
        }

        public void RemoveAllItems()
        {
            _items.Clear();
        }
    }
}
