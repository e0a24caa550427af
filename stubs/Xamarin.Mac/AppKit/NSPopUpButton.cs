// Stand-in for macOS AppKit: a pop-up button, a list of items of which one is selected.
using System;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSPopUpButton : NSButton
    {
        public NSPopUpButton()
        {
        }

        /// <summary>
        /// pullsDown is ignored in this stub, so the control always acts as a pop-up list, unlike
        /// AppKit, which makes a pull-down menu when it is true.
        /// </summary>
        public NSPopUpButton(CGRect frame, bool pullsDown)
            : base(frame)
        {
        }

        public NSPopUpButton(IntPtr handle)
            : base(handle)
        {
        }

        public NSMenu Menu { get; set; } = new NSMenu();

        public nint IndexOfSelectedItem { get; private set; } = -1;

        public NSMenuItem SelectedItem => IndexOfSelectedItem >= 0 ? Menu.ItemAt(IndexOfSelectedItem) : null;

        public string TitleOfSelectedItem => SelectedItem?.Title;

        public string[] ItemTitles() => Menu.Items.Select(i => i.Title).ToArray();

        public nint ItemCount => Menu.Count;

        public override string ScreenKind => "popup";

        public override string ScreenText => string.Join(" ", Menu.Items.Select((item, i) => i == IndexOfSelectedItem ? $"[*{item.Title}]" : $"[{item.Title}]"));

        public void AddItem(string title)
        {
            // A title already in the list is added again in this stub, unlike AppKit, which first
            // removes the existing item with that title.
            Menu.AddItem(new NSMenuItem(title));
            if (IndexOfSelectedItem < 0)
            {
                IndexOfSelectedItem = 0;
            }
        }

        public void AddItems(string[] itemTitles)
        {
            foreach (var title in itemTitles)
            {
                AddItem(title);
            }
        }

        public void RemoveAllItems()
        {
            Menu.RemoveAllItems();
            IndexOfSelectedItem = -1;
        }

        public void SelectItem(nint index)
        {
            IndexOfSelectedItem = index >= 0 && index < Menu.Count ? index : -1;
        }

        public void SelectItem(string title)
        {
            SelectItem(Array.IndexOf(ItemTitles(), title));
        }
    }
}
