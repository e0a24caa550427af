// Stand-in for macOS AppKit: the controller of one item a collection view shows.
using System;
using Foundation;

namespace AppKit
{
    public class NSCollectionViewItem : NSViewController
    {
        public NSCollectionViewItem()
        {
        }

        public NSCollectionViewItem(IntPtr handle)
            : base(handle)
        {
        }

        public bool Selected { get; set; }
    }
}
