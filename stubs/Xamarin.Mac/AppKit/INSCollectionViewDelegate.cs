// Stand-in for macOS AppKit: what a collection view tells its delegate.
using Foundation;

namespace AppKit
{
    public interface INSCollectionViewDelegate
    {
        /// <summary>
        /// The user selected the items at the index paths.
        /// </summary>
        void ItemsSelected(NSCollectionView collectionView, NSSet indexPaths);
    }
}
