/*
 * Asks for the password of the network the printer is to join, and shows the printer and network
 * names. It offers buttons to change the network, the connection or the printer, and to see help.
 * Most of the page is alerts driven by view-model flags: security, 5 GHz, change-network, help,
 * passphrase consent and access errors, each answered through a view-model handler. The left
 * button calls GoBack, not a back handler, and Initialize returns the view model's own task.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The network the printer is to join (this Mac's) and its password.
    /// </summary>
    public class OobePrinterNetworkViewController : OobePageViewController<OobePrinterNetworkViewModel>
    {
        public OobePrinterNetworkViewController(OobePrinterNetworkViewModel vm)
            : base(vm)
        {
            AddLabel("Printer", nameof(vm.PrinterModelName), () => _vm.PrinterModelName);
            AddLabel("Network", nameof(vm.ClientNetworkSsid), () => _vm.AccessNetwork);
            // The secure field masks the typed password, and unlike the labels it also carries
            // input back to the view model.
            var password = new NSSecureTextField { Identifier = "Password", PlaceholderString = Text("Password") };
            // Every edit copies the field's text into ClientNetworkSecurityKey, and the Follow on
            // that property writes the key back into the field. A key set by the view model
            // therefore replaces what was typed, and a null key shows as empty.
            password.Changed += (sender, e) => _vm.ClientNetworkSecurityKey = password.StringValue;
            AddView(password);
            Follow(nameof(vm.HidePasswordField), () => password.Hidden = _vm.HidePasswordField);
            Follow(nameof(vm.ClientNetworkSecurityKey), () => password.StringValue = _vm.ClientNetworkSecurityKey ?? string.Empty);
            AddButton("ChangeNetwork", Text("ChangeNetworkBtn/Content"), _vm.ChangeNetworkButtonHandler, nameof(vm.ShowChangeNetworkButton), () => _vm.ShowChangeNetworkButton);
            AddButton("ChangeConnection", Text("ChangeConnection/Content"), _vm.ChangeConnectionButtonHandler);
            AddButton("ChangePrinter", Text("SelectNewPrinter_Title/Text"), _vm.ChangePrinterButtonHandler, nameof(vm.ShowChangePrinter), () => _vm.ShowChangePrinter);
            AddButton("Info", Text("HELP/Content"), _vm.InfoButtonHandler);
            AddProgress("Accessing", nameof(vm.DisplayAccessingDialog), () => _vm.DisplayAccessingDialog);
            Follow(nameof(vm.ShowBackButton), () => Wizard.LeftButtonVisible = _vm.ShowBackButton);
            // The security error has an empty answer handler, so dismissing it changes no
            // view-model state from this page.
            AddAlert(nameof(vm.DisplaySecurityError), () => _vm.DisplaySecurityError, () => Alert(AlertStyle.Error, "SecurityError_Title", Text("SecurityError/Text"), "OK/Content"), answer => { });
            // The same ChangeNetworkDialogDoneHandler closes this alert and the change-network
            // one, with the boolean arguments swapped: (false, true) here and (true, false) there.
            AddAlert(nameof(vm.Display5GHzError), () => _vm.Display5GHzError, () => Alert(AlertStyle.Error, "Network5GHzError_Title", Text("Network5GHzError/Text"), "Done/Content"),
                answer => _vm.ChangeNetworkDialogDoneHandler(false, true));
            AddAlert(nameof(vm.DisplayChangeNetworkDialog), () => _vm.DisplayChangeNetworkDialog, () => Alert(AlertStyle.Information, "ChangeNetworkBtn/Content", Text("ChangeNetwork/Text"), "Done/Content"),
                answer => _vm.ChangeNetworkDialogDoneHandler(true, false));
            AddAlert(nameof(vm.DisplayInfoHelpOverlay), () => _vm.DisplayInfoHelpOverlay, () => Alert(AlertStyle.Information, "HELP/Content", Text("NetworkHelp/Text"), "Done/Content"),
                answer => _vm.InfoDismissHandler());
            AddAlert(nameof(vm.DisplayUserConsentDialog), () => _vm.DisplayUserConsentDialog, () => Alert(AlertStyle.Information, "PassphraseConsent_Title", Text("PassphraseConsent/Text"), "Yes", "No"),
                answer =>
                {
                    // Answer 0 is the first button, Yes; every other answer goes to
                    // NoConsentHandler.
                    if (answer == 0)
                    {
                        _vm.YesConsentHandler();
                    }
                    else
                    {
                        _vm.NoConsentHandler();
                    }
                });
            AddAlert(nameof(vm.DisplayAccessErrorDialog), () => _vm.DisplayAccessErrorDialog, () => Alert(AlertStyle.Error, "PassphraseConsent_Title", Text("PassphraseAccessError/Text"), "OK/Content"),
                answer => _vm.DismissErrorHandler());
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }

        public override void HandleLeftButtonClick(object sender, EventArgs args)
        {
            _vm.GoBack();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
