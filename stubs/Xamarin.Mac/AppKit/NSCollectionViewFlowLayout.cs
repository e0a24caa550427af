// Stand-in for macOS AppKit: items in rows; it keeps its settings.
using System;
using CoreGraphics;

namespace AppKit
{
    public class NSCollectionViewFlowLayout : NSCollectionViewLayout
    {
        public CGSize ItemSize { get; set; }

        public NSEdgeInsets SectionInset { get; set; }

        public nfloat MinimumInteritemSpacing { get; set; }

        public nfloat MinimumLineSpacing { get; set; }
    }
}
