/*
 * Shows a page next to a side menu built from a master view model's groups and entries. The menu
 * is rebuilt from scratch whenever the master's group list or selection changes, but only while
 * the view is visible. The handlers are attached in ViewWillAppear and removed in
 * ViewDidDisappear. Choosing an entry calls the open callback given by the creator, which decides
 * what page to show.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace Gotham_Mac
{
    /// <summary>
    /// A page beside its master's side menu: the menu lists the master view model's groups and
    /// entries, greyed as the entries say, and rebuilds when they change; choosing an entry opens its
    /// page.
    /// </summary>
    public class MasterDetailViewController : BaseViewController
    {
        private readonly IViewModel _master;
        private readonly NSViewController _detail;
        private readonly Action<MasterItemRec> _open;
        private readonly NSView _sideMenu = new NSView { Identifier = "SideMenu" };

        /// <summary>
        /// The detail may be null, which gives a menu with no page beside it.
        /// </summary>
        public MasterDetailViewController(IViewModel master, NSViewController detail, Action<MasterItemRec> open)
        {
            _master = master;
            _detail = detail;
            _open = open;
            var page = detail as BaseViewController;
            Name = page?.Name;
            // Toolbar items are taken from the detail page when it has any; an empty or missing
            // list gives navigation, home and title.
            ToolbarItems = page?.ToolbarItems?.Count > 0 ? page.ToolbarItems : new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            if (detail != null)
            {
                // Added as a child here so that LoadView can place its view in the Detail
                // container.
                AddChildViewController(detail);
            }
        }

        public override void LoadView()
        {
            // A fixed starting frame of 1024 by 700 points.
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_sideMenu);
            if (_detail != null)
            {
                var detail = new NSView { Identifier = "Detail" };
                detail.AddSubview(_detail.View);
                View.AddSubview(detail);
            }
            // The first build happens here, before any change handler is attached.
            BuildSideMenu();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // A master that does not raise PropertyChanged is not followed for selection or list
            // replacement; only collection changes then trigger rebuilds.
            if (_master is INotifyPropertyChanged master)
            {
                master.PropertyChanged += Master_PropertyChanged;
            }
            if (_master.MasterGroupsList != null)
            {
                _master.MasterGroupsList.CollectionChanged += MasterGroupsList_CollectionChanged;
            }
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            if (_master is INotifyPropertyChanged master)
            {
                master.PropertyChanged -= Master_PropertyChanged;
            }
            if (_master.MasterGroupsList != null)
            {
                _master.MasterGroupsList.CollectionChanged -= MasterGroupsList_CollectionChanged;
            }
        }

        private void Master_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, so they cause no rebuild.
            if (e.PropertyName == nameof(IViewModel.MasterGroupsList) || e.PropertyName == nameof(IViewModel.SelectedDetail))
            {
                BuildSideMenu();
            }
        }

        private void MasterGroupsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildSideMenu();
        }

        private void BuildSideMenu()
        {
            // Every rebuild clears the menu first, so entries never pile up.
            foreach (var old in _sideMenu.Subviews)
            {
                old.RemoveFromSuperview();
            }
            foreach (var group in _master.MasterGroupsList ?? Enumerable.Empty<MasterItemHeader>())
            {
                _sideMenu.AddSubview(NSTextField.CreateLabel(group.ItemHeader));
                foreach (var item in group.ChildItems)
                {
                    // The button's identifier is the entry's page id as text; an entry greyed out
                    // at build time starts disabled.
                    var entry = new NSButton { Identifier = item.ExtensionPageId.ToString(), Title = item.ItemDisplayText, Enabled = !item.IsGrayedOut };
                    entry.SetButtonType(NSButtonType.Radio);
                    // Compared by reference with SelectedDetail: only the selected entry is shown
                    // checked, and none is checked if no entry matches.
                    entry.State = item == _master.SelectedDetail ? NSCellStateValue.On : NSCellStateValue.Off;
                    entry.Activated += (sender, e) => _open(item);
                    // Later changes to an entry's grey state update its button without a full
                    // rebuild.
                    item.PropertyChanged += (sender, e) => entry.Enabled = !item.IsGrayedOut;
                    _sideMenu.AddSubview(entry);
                }
            }
        }
    }
}
