/*
 * Reports battery and camera presence and lets the user pick a contact through the macOS contact
 * picker. PickContact asks for contacts access, then configures a picker and delegate held in
 * statics and reused across calls. It shows the picker over the main window and polls the
 * delegate's Done flag until a selection or close arrives. It then turns the chosen contact into a
 * ContactInfo holding the requested detail kinds. Every call resets and reads the same static
 * delegate flags, so the code depends on one pick running at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AVFoundation;
using Contacts;
using ContactsUI;
using AppKit;
using CoreGraphics;
using Foundation;

namespace IXVEVO.Jarvis.SysUtils
{
    public class HPSystemUtilities : HPSystemUtilities_Base, IHPSystemUtilities
    {
        private static CNContactPicker TheContactPicker = null;
        private static ContactPickerDelegate TheContactPickerDelegate = null;

        /// <summary>
        /// Reports a battery on every system without checking hardware.
        /// </summary>
        public async Task<bool> IsBatteryOnSystemAsync()
        {
            return true;
        }

        public async Task<bool> IsCameraAvailable()
        {
            await Task.Delay(0);

            // Any device that can capture video counts here, attached or not; IsCameraEnabled also
            // requires Connected.
            return AVCaptureDevice.Devices.Any(d => d.HasMediaType(AVMediaTypes.Video));
        }

        public async Task<bool> IsCameraEnabled()
        {
            await Task.Delay(0);

            return AVCaptureDevice.Devices.Any(d => d.HasMediaType(AVMediaTypes.Video) && d.Connected);
        }



        public async Task<ContactInfo> PickContact(IEnumerable<ContactInfoType> types = null)
        {
            // A null argument means email only, while an empty sequence stays empty, so no keys
            // are displayed and no details are added.
            types = types ?? new[] { ContactInfoType.Email };

            TheContactPickerDelegate = TheContactPickerDelegate ?? new ContactPickerDelegate();

            TheContactPicker = TheContactPicker ?? new CNContactPicker
            {
                Delegate = TheContactPickerDelegate,
            };

            CNContact selectedContact = null;

            using (var store = new CNContactStore())
            {
                // Item1 is the access-granted flag; when denied, the picker is not shown and
                // null is returned.
                if ((await store.RequestAccessAsync(CNEntityType.Contacts))?.Item1 == true)
                {
                    // Cleared before showing so that the poll loop below cannot see the previous
                    // pick's contact or completion.
                    TheContactPickerDelegate.LastSelected = null;
                    TheContactPickerDelegate.Done = false;

                    var displayKeys = new List<string>();

                    if (types.Contains(ContactInfoType.Email))
                    {
                        displayKeys.Add(CNContactKey.EmailAddresses.ToString());
                    }

                    if (types.Contains(ContactInfoType.Fax))
                    {
                        // Fax requests are served from the contact's phone numbers, with no
                        // filtering by label.
                        displayKeys.Add(CNContactKey.PhoneNumbers.ToString());
                    }

                    TheContactPicker.DisplayedKeys = displayKeys.ToArray();

                    // The picker is anchored to the whole content frame of the main window, on its
                    // left (MinX) edge.
                    TheContactPicker.Show(NSApplication.SharedApplication.MainWindow.ContentView.Frame, NSApplication.SharedApplication.MainWindow.ContentView, NSRectEdge.MinXEdge);

                }
                else
                {
                    return null;
                }
            }

            // Polls every 100 ms until the delegate reports a selection or close.
            while (!TheContactPickerDelegate.Done)
            {
                await Task.Delay(100);
            }

            // This stays null when the picker closed without a property being chosen, and the
            // method then returns null.
            selectedContact = TheContactPickerDelegate.LastSelected;

            if (selectedContact != null)
            {
                var contactInfo = new ContactInfo
                {
                    DisplayName = CNContactFormatter.GetStringFrom(selectedContact, CNContactFormatterStyle.FullName),
                };

                if (types.Contains(ContactInfoType.Email))
                {
                    var details = new ContactInfoDetails(ContactInfoType.Email);
                    // Each labeled email value is turned into its plain string, keeping the
                    // contact's order.
                    details.Others.AddRange(selectedContact.EmailAddresses.Select(m => m.Value.ToString()));
                    contactInfo.Details.Add(details);
                }

                if (types.Contains(ContactInfoType.Fax))
                {
                    var details = new ContactInfoDetails(ContactInfoType.Fax);
                    details.Others.AddRange(selectedContact.PhoneNumbers.Select(p => p.Value.ToString()));
                    contactInfo.Details.Add(details);
                }

                return contactInfo;
            }

            return null;
        }

        /// <summary>
        /// Selecting a property records the owning contact and ends the wait, while closing only
        /// ends it. The selection survives the close, so a pick followed by a close still returns
        /// the contact.
        /// </summary>
        public class ContactPickerDelegate : CNContactPickerDelegate
        {
            public CNContact LastSelected { get; set; }

            public bool Done { get; set; }

            public override void ContactPropertySelected(CNContactPicker picker, CNContactProperty contactProperty)
            {
                LastSelected = contactProperty.Contact;
                Done = true;
            }

            /// <summary>
            /// The Export maps this override to the contactPickerDidClose: selector, so the
            /// picker's close notification reaches it.
            /// </summary>
            [Export("contactPickerDidClose:")]
            public override void DidClose(CNContactPicker picker)
            {
                Done = true;
            }
        }

    }
}
