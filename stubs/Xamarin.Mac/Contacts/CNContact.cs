// Stand-in for macOS Contacts: an immutable contact, its names, e-mail addresses and phone numbers.
using Foundation;

namespace Contacts
{
    public class CNContact : NSObject
    {
        internal CNContact(string givenName, string familyName, CNLabeledValue<NSString>[] emailAddresses, CNLabeledValue<CNPhoneNumber>[] phoneNumbers)
        {
            GivenName = givenName;
            FamilyName = familyName;
            EmailAddresses = emailAddresses;
            PhoneNumbers = phoneNumbers;
        }

        public string GivenName { get; }

        public string FamilyName { get; }

        public CNLabeledValue<NSString>[] EmailAddresses { get; }

        public CNLabeledValue<CNPhoneNumber>[] PhoneNumbers { get; }
    }
}
