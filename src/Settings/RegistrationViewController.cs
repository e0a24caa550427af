/*
 * Shows one button titled with the localized Register Printer text, which also names the page.
 * Pressing it asks the view model for the registration address, puts that address in a label and
 * opens it in the default browser.
 */
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.RegistrationVm;

namespace Settings
{
    /// <summary>
    /// Registration: Register Printer opens the registration address the view model builds for the
    /// printer in the browser, and shows it.
    /// </summary>
    public class RegistrationViewController : BaseViewController
    {
        private readonly RegistrationViewModel _vm;
        /// <summary>
        /// Stays empty until Register has run once. After that it holds the last address the view
        /// model returned.
        /// </summary>
        private readonly NSTextField _address = NSTextField.CreateLabel(string.Empty);

        public RegistrationViewController(RegistrationViewModel vm)
        {
            _vm = vm;
            Name = ResourceModule.GetRegisteredInstance(ResourceModuleId.PrinterInfoText).GetString("RegisterPrinter.Content");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 800, 600));
            _address.Identifier = "RegistrationAddress";
            var register = NSButton.CreateButton(Name, Register);
            register.Identifier = "Register";
            View.AddSubview(register);
            View.AddSubview(_address);
        }

        private async void Register()
        {
            // The address is awaited before either use, so the label and the browser get the same
            // value.
            var uri = await _vm.GetRegistrationUri();
            _address.StringValue = uri;
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(uri));
        }
    }
}
