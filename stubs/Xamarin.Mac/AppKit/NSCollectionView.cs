// Stand-in for macOS AppKit: a collection view. Its items come from its data source, each item's view
// shown as its subview; the item class is the class registered to Objective-C under the identifier
// (as a nib names its class). Selecting an item tells the delegate; the stand-in screen shows the
// selected items' numbers (from 1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSCollectionView : NSView
    {
        private readonly List<NSIndexPath> _shown = new List<NSIndexPath>();
        private NSScrollView _enclosingScrollView;

        public NSCollectionView()
        {
        }

        public NSCollectionView(CGRect frameRect)
            : base(frameRect)
        {
        }

        public INSCollectionViewDataSource DataSource { get; set; }

        public INSCollectionViewDelegate Delegate { get; set; }

        public NSCollectionViewLayout CollectionViewLayout { get; set; }

        public NSColor[] BackgroundColors { get; set; }

        public bool Selectable { get; set; }

        public bool AllowsMultipleSelection { get; set; }

        public NSSet<NSIndexPath> SelectionIndexPaths { get; set; } = new NSSet<NSIndexPath>();

        /// <summary>
        /// The scroll view around it; a collection view always has one, so one is made where it is
        /// not in one.
        /// </summary>
        public NSScrollView EnclosingScrollView
        {
            get
            {
                for (var view = Superview; view != null; view = view.Superview)
                {
                    if (view is NSScrollView scrollView)
                    {
                        return scrollView;
                    }
                }
                return _enclosingScrollView ?? (_enclosingScrollView = new NSScrollView());
            }
        }

        public override string ScreenKind => "collection";

        public override string ScreenText
        {
            get
            {
                var selected = SelectionIndexPaths.ToArray().Select(p => _shown.IndexOf(p) + 1).Where(n => n > 0).OrderBy(n => n).ToList();
                return selected.Count == 0 ? null : "selected " + string.Join(", ", selected);
            }
        }

        public NSCollectionViewItem MakeItem(string identifier, NSIndexPath indexPath)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
                .FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == identifier && typeof(NSCollectionViewItem).IsAssignableFrom(t))
                ?? throw new InvalidOperationException($"No item class for '{identifier}'");
            return (NSCollectionViewItem)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Shows the data source's items anew; selected items that are gone are no longer selected.
        /// </summary>
        public void ReloadData()
        {
            foreach (var old in Subviews)
            {
                old.RemoveFromSuperview();
            }
            _shown.Clear();
            var sections = DataSource?.GetNumberOfSections(this) ?? 0;
            for (var section = 0; section < sections; section++)
            {
                for (var index = 0; index < DataSource.GetNumberofItems(this, section); index++)
                {
                    var indexPath = NSIndexPath.FromItemSection(index, section);
                    var item = DataSource.GetItem(this, indexPath);
                    item.Selected = SelectionIndexPaths.ToArray().Contains(indexPath);
                    _shown.Add(indexPath);
                    AddSubview(item.View);
                }
            }
            SelectionIndexPaths = new NSSet<NSIndexPath>(SelectionIndexPaths.ToArray().Where(_shown.Contains).ToArray());
        }

        public void SelectItems(NSSet<NSIndexPath> indexPaths, NSCollectionViewScrollPosition scrollPosition)
        {
            SelectionIndexPaths = new NSSet<NSIndexPath>(SelectionIndexPaths.ToArray().Concat(indexPaths.ToArray()).ToArray());
        }

        public void DeselectAll(NSObject sender)
        {
            SelectionIndexPaths = new NSSet<NSIndexPath>();
        }

        /// <summary>
        /// The user selects the item shown at the place (from 0): it alone is selected and the
        /// delegate is told.
        /// </summary>
        internal void UserSelect(int place)
        {
            if (!Selectable || place < 0 || place >= _shown.Count)
            {
                return;
            }
            var selected = new NSSet<NSIndexPath>(_shown[place]);
            SelectionIndexPaths = selected;
            Delegate?.ItemsSelected(this, selected);
        }
    }
}
