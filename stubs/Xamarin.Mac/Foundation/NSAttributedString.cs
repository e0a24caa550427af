// Stand-in for macOS Foundation: a string with attributes (fonts, colours) over ranges of it; the
// stand-in screen shows its text.
namespace Foundation
{
    public class NSAttributedString : NSObject
    {
        public NSAttributedString(string str)
        {
            Value = str ?? string.Empty;
        }

        public string Value { get; }

        public nint Length => Value.Length;

        public override string ToString()
        {
            return Value;
        }
    }
}
