// Stand-in for macOS Foundation: an attributed string whose attributes can be added; it keeps them by
// name and range.
using System.Collections.Generic;
using AppKit;

namespace Foundation
{
    public class NSMutableAttributedString : NSAttributedString
    {
        private readonly List<(NSString Name, NSObject Value, NSRange Range)> _attributes = new List<(NSString, NSObject, NSRange)>();

        public NSMutableAttributedString(string str)
            : base(str)
        {
        }

        public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
        {
            _attributes.Add((attributeName, value, range));
        }

        public void ApplyFontTraits(NSFontTraitMask traitMask, NSRange range)
        {
        }
    }
}
