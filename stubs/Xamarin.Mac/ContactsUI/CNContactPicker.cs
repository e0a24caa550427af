// Stand-in for macOS ContactsUI: a popover to choose a contact's property. There is no user at a screen: shortly
// after Show, on a background task, the first contact in the address book with a value for one of the displayed
// keys (any contact when no keys are given) is chosen and given to the delegate; with none, the picker closes.
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Contacts;
using CoreGraphics;
using Foundation;

namespace ContactsUI
{
    public class CNContactPicker : NSObject
    {
        private static readonly TimeSpan ChoiceDelay = TimeSpan.FromMilliseconds(200);

        public CNContactPickerDelegate Delegate { get; set; }

        public string[] DisplayedKeys { get; set; }

        public void Show(CGRect positioningRect, NSView positioningView, NSRectEdge preferredEdge)
        {
            var keys = DisplayedKeys ?? Array.Empty<string>();
            Task.Run(async () =>
            {
                await Task.Delay(ChoiceDelay);
                var contact = CNContactStore.Contacts.FirstOrDefault(c => keys.Length == 0 || keys.Any(k => HasValueFor(c, k)));
                if (contact != null)
                {
                    Delegate?.ContactPropertySelected(this, new CNContactProperty(contact));
                }
                else
                {
                    Delegate?.DidClose(this);
                }
            });
        }

        private static bool HasValueFor(CNContact contact, string key)
        {
            if (key == CNContactKey.EmailAddresses.ToString())
            {
                return contact.EmailAddresses.Length > 0;
            }
            if (key == CNContactKey.PhoneNumbers.ToString())
            {
                return contact.PhoneNumbers.Length > 0;
            }
            return false;
        }
    }
}
