// Stand-in for macOS Foundation: a number object, holding an integer.
namespace Foundation
{
    public class NSNumber : NSObject
    {
        private readonly long _value;

        public NSNumber(long value)
        {
            _value = value;
        }

        public uint UInt32Value => unchecked((uint)_value);

        public override string ToString()
        {
            return _value.ToString();
        }

        public int Int32Value => unchecked((int)_value);
    }
}
