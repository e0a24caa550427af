/*
 * Feeds an NSTableView from Data. The row count is the list's length, and every column of row i
 * shows item i's InfoValue as a string, with null shown as empty.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using IXVEVO.ExtensionsVm.PrinterInformation;

namespace Settings
{
    /// <summary>
    /// The printer information rows the table shows, in their order.
    /// </summary>
    public class PrinterInformationTableDataSource : NSTableViewDataSource
    {
        public List<InformationItem> Data { get; } = new List<InformationItem>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Data.Count;
        }

        public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return new NSString(Data[(int)row].InfoValue ?? string.Empty);
        }
    }
}
