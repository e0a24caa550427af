// Stand-in for macOS Foundation: an index path, here an item in a section of a collection view.
using System;

namespace Foundation
{
    public class NSIndexPath : NSObject
    {
        private NSIndexPath(nint item, nint section)
        {
            Item = item;
            Section = section;
        }

        public nint Item { get; }

        public nint Section { get; }

        public static NSIndexPath FromItemSection(nint item, nint section)
        {
            return new NSIndexPath(item, section);
        }

        public override bool Equals(object obj)
        {
            return obj is NSIndexPath other && other.Item == Item && other.Section == Section;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Item, Section);
        }
    }
}
