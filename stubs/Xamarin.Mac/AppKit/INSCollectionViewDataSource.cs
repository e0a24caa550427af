// Stand-in for macOS AppKit: what a collection view asks its data source for.
using System;
using Foundation;

namespace AppKit
{
    public interface INSCollectionViewDataSource
    {
        nint GetNumberOfSections(NSCollectionView collectionView);

        nint GetNumberofItems(NSCollectionView collectionView, nint section);

        NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath);
    }
}
