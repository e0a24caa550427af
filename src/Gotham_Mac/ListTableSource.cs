using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Gotham_Mac
{
    /// <summary>
    /// The rows of a plain list table, one text a row, read anew each time the table asks.
    /// </summary>
    public class ListTableSource : NSTableViewDataSource
    {
        private readonly Func<IList<string>> _rows;

        public ListTableSource(Func<IList<string>> rows)
        {
            _rows = rows;
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return _rows().Count;
        }

        public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return new NSString(_rows()[(int)row]);
        }
    }
}
