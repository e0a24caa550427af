// Stand-in for macOS Contacts: how a contact formatter writes a name.
namespace Contacts
{
    public enum CNContactFormatterStyle : long
    {
        FullName = 0
    }
}
