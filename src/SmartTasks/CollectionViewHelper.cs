/*
 * Serves a collection view as both its data source and its delegate, working from a list of
 * sections where itemsOf yields each section's own mutable item list. Every add, delete or clear
 * edits those lists directly and then reloads the whole collection, which keeps the caller's lists
 * and the view in step. Items are made from the nib name, and each one gets a fresh view model
 * built from its item through reflection. Selected index paths are turned back into items and
 * raised through OnItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace SmartTasks
{
    /// <summary>
    /// Shows sections of items in a collection view: each item by an item of the class registered
    /// under the item nib's name, whose RepresentedObject is the item's view model (TItemVm, made
    /// from the item); tells which item the user selects.
    /// </summary>
    public class CollectionViewHelper<TSection, TItem, TItemVm> : NSObject, INSCollectionViewDataSource, INSCollectionViewDelegate
        where TItemVm : NSObject
    {
        private readonly NSCollectionView _collectionView;
        private readonly List<TSection> _sections;
        /// <summary>
        /// Must return the same list object for a section on every call, because adds and removes
        /// go through the list it returns.
        /// </summary>
        private readonly Func<TSection, List<TItem>> _itemsOf;
        private readonly string _itemNibName;

        /// <summary>
        /// Sections have no headers here: showHeaders must be false and headerNibName null.
        /// </summary>
        public CollectionViewHelper(NSCollectionView collectionView, List<TSection> sections, Func<TSection, List<TItem>> itemsOf, string itemNibName,
            bool showHeaders, string headerNibName, Func<CGSize, NSCollectionViewFlowLayout> layoutFor, bool allowsMultipleSelection)
        {
            _collectionView = collectionView;
            _sections = sections;
            _itemsOf = itemsOf;
            _itemNibName = itemNibName;
            // The layout factory gets the collection's current width and a height of 60. A view
            // 300 wide gives a size of 300 by 60.
            collectionView.CollectionViewLayout = layoutFor(new CGSize(collectionView.Frame.Width, 60));
            collectionView.Selectable = true;
            collectionView.AllowsMultipleSelection = allowsMultipleSelection;
            // With the helper set as data source and delegate, the collection view calls GetItem,
            // the count methods and ItemsSelected below.
            collectionView.DataSource = this;
            collectionView.Delegate = this;
        }

        /// <summary>
        /// Raised with the item the user selects.
        /// </summary>
        public event EventHandler<TItem> OnItemSelected;

        public IEnumerable<NSIndexPath> Selections => _collectionView.SelectionIndexPaths.ToArray();

        public void AddItem(int section, TItem item)
        {
            // Throws if section is outside 0 to Count - 1. The whole view reloads rather than
            // inserting the single item.
            _itemsOf(_sections[section]).Add(item);
            _collectionView.ReloadData();
        }

        public void DeleteItem(TItem item)
        {
            foreach (var section in _sections)
            {
                // List.Remove takes out only the first equal item in each section. An item that
                // appears twice in one section keeps its second copy, while a copy in every
                // section is removed from each.
                _itemsOf(section).Remove(item);
            }
            _collectionView.ReloadData();
        }

        public void DeleteAll()
        {
            foreach (var section in _sections)
            {
                _itemsOf(section).Clear();
            }
            _collectionView.ReloadData();
        }

        /// <summary>
        /// Null for an item not shown.
        /// </summary>
        public NSIndexPath GetItemIndexPath(TItem item)
        {
            for (var section = 0; section < _sections.Count; section++)
            {
                // IndexOf compares with the item's Equals, so the first match in the lowest
                // section wins. For example, an item at section 1 index 2 and at section 2 index 0
                // gives section 1, item 2.
                var index = _itemsOf(_sections[section]).IndexOf(item);
                if (index >= 0)
                {
                    return NSIndexPath.FromItemSection(index, section);
                }
            }
            return null;
        }

        public void AddSelection(NSIndexPath indexPath)
        {
            // Keeps the paths already selected and adds this one. Because an NSSet holds each path
            // once, adding a path that is already selected changes nothing.
            _collectionView.SelectItems(new NSSet<NSIndexPath>(Selections.Append(indexPath).ToArray()), NSCollectionViewScrollPosition.None);
        }

        public void ClearSelection()
        {
            _collectionView.DeselectAll(this);
        }

        public int GetTotalNumberofItems()
        {
            // Counts items across all sections; sections holding 2, 0 and 3 items give 5.
            return _sections.Sum(s => _itemsOf(s).Count);
        }

        public nint GetNumberOfSections(NSCollectionView collectionView)
        {
            return _sections.Count;
        }

        public nint GetNumberofItems(NSCollectionView collectionView, nint section)
        {
            // The nint section is narrowed to int to index the section list.
            return _itemsOf(_sections[(int)section]).Count;
        }

        public NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath)
        {
            var item = collectionView.MakeItem(_itemNibName, indexPath);
            // TItemVm needs a public constructor that takes one TItem, or Activator throws when
            // the item is made. A new view model is built every time an item is made, so none
            // survives a reload.
            item.RepresentedObject = (TItemVm)Activator.CreateInstance(typeof(TItemVm), ItemAt(indexPath));
            return item;
        }

        public void ItemsSelected(NSCollectionView collectionView, NSSet indexPaths)
        {
            // Each selected path raises its own event, so selecting three items at once raises
            // OnItemSelected three times.
            foreach (var indexPath in indexPaths.ToArray<NSIndexPath>())
            {
                OnItemSelected?.Invoke(this, ItemAt(indexPath));
            }
        }

        private TItem ItemAt(NSIndexPath indexPath)
        {
            // The index path has to match the current lists. A path taken before a delete can
            // point past the end of a list and throw.
            return _itemsOf(_sections[(int)indexPath.Section])[(int)indexPath.Item];
        }
    }
}
