// Stand-in for macOS Contacts: the user's address book. The contacts come from Contacts/Contacts.json in the
// program folder (none when it is missing), and access is always granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Foundation;

namespace Contacts
{
    public class CNContactStore : NSObject
    {
        private static readonly Lazy<IReadOnlyList<CNContact>> _contacts = new Lazy<IReadOnlyList<CNContact>>(ReadContacts);

        /// <summary>
        /// The contacts of the address book, in the order of the data file.
        /// </summary>
        internal static IReadOnlyList<CNContact> Contacts => _contacts.Value;

        /// <summary>
        /// Completes at once with access granted and no error, whatever the entity type; the real
        /// store can ask the user and can report a denial.
        /// </summary>
        public Task<Tuple<bool, NSError>> RequestAccessAsync(CNEntityType entityType)
        {
            return Task.FromResult(Tuple.Create(true, (NSError)null));
        }

        private static IReadOnlyList<CNContact> ReadContacts()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Contacts", "Contacts.json");
            var contacts = new List<CNContact>();
            if (!File.Exists(path))
            {
                return contacts;
            }
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var entry in document.RootElement.EnumerateArray())
                {
                    contacts.Add(new CNContact(
                        GetString(entry, "givenName"),
                        GetString(entry, "familyName"),
                        GetStrings(entry, "emailAddresses").Select(e => new CNLabeledValue<NSString>(new NSString(e))).ToArray(),
                        GetStrings(entry, "phoneNumbers").Select(p => new CNLabeledValue<CNPhoneNumber>(new CNPhoneNumber(p))).ToArray()));
                }
            }
            return contacts;
        }

        private static string GetString(JsonElement entry, string name)
        {
            return entry.TryGetProperty(name, out var value) ? value.GetString() : null;
        }

        private static IEnumerable<string> GetStrings(JsonElement entry, string name)
        {
            if (!entry.TryGetProperty(name, out var values))
            {
                return Enumerable.Empty<string>();
            }
            return values.EnumerateArray().Select(v => v.GetString()).ToList();
        }
    }
}
