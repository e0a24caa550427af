// Stand-in for macOS Contacts: a phone number; ToString gives the number as written.
using Foundation;

namespace Contacts
{
    public class CNPhoneNumber : NSObject
    {
        private readonly string _stringValue;

        public CNPhoneNumber(string stringValue)
        {
            _stringValue = stringValue;
        }

        public override string ToString()
        {
            return _stringValue;
        }
    }
}
