// Stand-in for macOS AppKit: a table whose rows come from its data source and whose cells come from its
// delegate. Selecting a row tells the delegate, then SelectionDidChange runs.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSTableView : NSControl
    {
        private readonly List<NSTableColumn> _columns = new List<NSTableColumn>();

        public NSTableView()
        {
        }

        public NSTableView(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSTableView(IntPtr handle)
            : base(handle)
        {
        }

        public event EventHandler SelectionDidChange;

        public NSTableViewDataSource DataSource { get; set; }

        public NSTableViewDelegate Delegate { get; set; }

        public nint SelectedRow { get; private set; } = -1;

        public nint RowCount => DataSource?.GetRowCount(this) ?? 0;

        public override string ScreenKind => "table";

        public void ReloadData()
        {
            if (SelectedRow >= RowCount)
            {
                SelectedRow = -1;
            }
        }

        public void SelectRow(nint row, bool byExtendingSelection)
        {
            SelectedRow = row;
        }

        public void DeselectAll(NSObject sender)
        {
            SelectedRow = -1;
        }

        /// <summary>
        /// The texts of a row's cells, from the delegate's views or else the data source's values.
        /// </summary>
        internal string RowText(nint row)
        {
            var columns = _columns.Count > 0 ? _columns.ToArray() : new NSTableColumn[] { null };
            return string.Join(" | ", columns.Select(column =>
            {
                var view = Delegate?.GetViewForItem(this, column, row);
                if (view != null)
                {
                    return string.Join(" ", view.VisibleTree().Select(v => v.ScreenText).Where(t => !string.IsNullOrEmpty(t)));
                }
                return DataSource?.GetObjectValue(this, column, row)?.ToString() ?? string.Empty;
            }));
        }

        /// <summary>
        /// The user selects the row: the delegate is asked, the row is selected and the delegate told.
        /// </summary>
        internal void UserSelect(nint row)
        {
            if (row < 0 || row >= RowCount || Delegate?.ShouldSelectRow(this, row) == false)
            {
                return;
            }
            SelectedRow = row;
            Delegate?.SelectionDidChange(new NSNotification("NSTableViewSelectionDidChangeNotification", this));
            SelectionDidChange?.Invoke(this, EventArgs.Empty);
        }

        public void MoveColumn(nint oldIndex, nint newIndex)
        {
            var column = _columns[(int)oldIndex];
            _columns.RemoveAt((int)oldIndex);
            _columns.Insert((int)newIndex, column);
        }
    }
}
