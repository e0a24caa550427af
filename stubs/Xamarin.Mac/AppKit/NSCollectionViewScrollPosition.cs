// Stand-in for macOS AppKit: where selected items are scrolled to; there is no scrolling here.
namespace AppKit
{
    public enum NSCollectionViewScrollPosition
    {
        None
    }
}
