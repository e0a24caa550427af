// Stand-in for macOS AppKit: a column of a table.
using Foundation;

namespace AppKit
{
    public class NSTableColumn : NSObject
    {
        public NSTableColumn(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public string Title { get; set; }
    }
}
