// Stand-in for macOS Contacts: writes a contact's name; the full name is the given name then the family name, or
// null when the contact has neither.
using System.Linq;

namespace Contacts
{
    public static class CNContactFormatter
    {
        public static string GetStringFrom(CNContact contact, CNContactFormatterStyle style)
        {
            var name = string.Join(" ", new[] { contact.GivenName, contact.FamilyName }.Where(part => !string.IsNullOrEmpty(part)));
            return name.Length == 0 ? null : name;
        }
    }
}
