/*
 * Builds each row of the printer information table from the data source's item at that row,
 * showing label and value with empty text for nulls. Only rows whose item has an action can be
 * selected, and their values carry the refresh tooltip. A selection is cleared at once and the
 * controller refreshes, so such a row acts like a button.
 */
using System;
using AppKit;
using Foundation;
using IXVEVO.ExtensionsVm.PrinterInformation;

namespace Settings
{
    /// <summary>
    /// A printer information row shows its label and value. A row that does something when clicked
    /// (the status, which refreshes the information) can be selected, and says so in its tooltip.
    /// </summary>
    public class PrinterInformationTableDelegate : NSTableViewDelegate
    {
        private readonly PrinterInformationTableDataSource _dataSource;
        private readonly PrinterInformationViewController _controller;
        private readonly string _refreshTooltip;

        public PrinterInformationTableDelegate(PrinterInformationTableDataSource dataSource, PrinterInformationViewController controller, string refreshTooltip)
        {
            _dataSource = dataSource;
            _controller = controller;
            _refreshTooltip = refreshTooltip;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var item = _dataSource.Data[(int)row];
            var cell = new NSView();
            cell.AddSubview(NSTextField.CreateLabel(item.Label ?? string.Empty));
            var value = NSTextField.CreateLabel(item.InfoValue ?? string.Empty);
            if (item.ItemAction != null)
            {
                value.ToolTip = _refreshTooltip;
            }
            cell.AddSubview(value);
            return cell;
        }

        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            // A row without an action is never selected, so clicking it raises no selection change
            // and no refresh.
            return _dataSource.Data[(int)row].ItemAction != null;
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            (notification.Object as NSTableView)?.DeselectAll(null);
            // With the selection cleared, the same row can be clicked again to refresh again.
            _controller.Refresh();
        }
    }
}
