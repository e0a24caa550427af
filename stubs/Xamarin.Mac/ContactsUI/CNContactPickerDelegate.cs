// Stand-in for macOS ContactsUI: what a contact picker tells when the user chooses a contact's property or closes it.
using Contacts;
using Foundation;

namespace ContactsUI
{
    public class CNContactPickerDelegate : NSObject
    {
        public virtual void ContactPropertySelected(CNContactPicker picker, CNContactProperty contactProperty)
        {
        }

        public virtual void DidClose(CNContactPicker picker)
        {
        }
    }
}
