// Stand-in for macOS AppKit: what gives a table its rows.
using Foundation;

namespace AppKit
{
    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView)
        {
            return 0;
        }

        public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }
    }
}
