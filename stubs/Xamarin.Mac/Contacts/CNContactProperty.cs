// Stand-in for macOS Contacts: a property of a contact the user chose in a picker.
using Foundation;

namespace Contacts
{
    public class CNContactProperty : NSObject
    {
        internal CNContactProperty(CNContact contact)
        {
            Contact = contact;
        }

        public CNContact Contact { get; }
    }
}
