// Stand-in for macOS AppKit: what gives a table its cells and hears of its selection.
using Foundation;

namespace AppKit
{
    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }

        public virtual bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }

        public virtual void SelectionDidChange(NSNotification notification)
        {
        }
    }
}
