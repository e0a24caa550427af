// Stand-in for macOS Contacts: the kinds of entry the user grants access to.
namespace Contacts
{
    public enum CNEntityType : long
    {
        Contacts = 0
    }
}
