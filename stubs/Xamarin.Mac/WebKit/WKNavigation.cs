// Stand-in for macOS WebKit: one navigation of a web view, from its start to its end.
using Foundation;

namespace WebKit
{
    public class WKNavigation : NSObject
    {
    }
}
