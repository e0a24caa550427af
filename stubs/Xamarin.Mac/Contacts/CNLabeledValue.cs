// Stand-in for macOS Contacts: one value of a multi-valued contact property (an e-mail address, a phone number).
using Foundation;

namespace Contacts
{
    public class CNLabeledValue<ValueType> : NSObject
        where ValueType : NSObject
    {
        internal CNLabeledValue(ValueType value)
        {
            Value = value;
        }

        public ValueType Value { get; }
    }
}
