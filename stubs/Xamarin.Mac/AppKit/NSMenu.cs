// Stand-in for macOS AppKit: a menu of items.
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public class NSMenu : NSObject
    {
        private readonly List<NSMenuItem> _items = new List<NSMenuItem>();

        public NSMenu()
        {
        }

        public NSMenu(string title)
        {
            Title = title;
        }

        public string Title { get; set; } = string.Empty;

        public NSMenuItem[] Items => _items.ToArray();

        public nint Count => _items.Count;

        /// <summary>
        /// Takes any item, even one already in a menu, which AppKit refuses with an exception.
        /// </summary>
        public void AddItem(NSMenuItem newItem)
        {
            _items.Add(newItem);
        }

        public void RemoveAllItems()
        {
            _items.Clear();
        }

        public NSMenuItem ItemAt(nint index)
        {
            return _items[(int)index];
        }
    }
}
