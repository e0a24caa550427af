// Stand-in for macOS Contacts: the names of a contact's properties, as used for a picker's displayed keys.
using Foundation;

namespace Contacts
{
    public static class CNContactKey
    {
        public static NSString EmailAddresses { get; } = new NSString("emailAddresses");

        public static NSString PhoneNumbers { get; } = new NSString("phoneNumbers");
    }
}
