// Stand-in for macOS AppKit: how a collection view lays its items out; there is no layout here.
using Foundation;

namespace AppKit
{
    public class NSCollectionViewLayout : NSObject
    {
    }
}
