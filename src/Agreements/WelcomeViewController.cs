/*
 * Shows the welcome page, using the same AgreementsPageViewModel as the agreements page. Load,
 * queued by ViewDidAppear, subscribes to the view model, initialises it for its ContentType and
 * shows WelcomePageUrl. When the view model reports no connection, Load runs the retry alert.
 * Later changes to WelcomePageUrl reach the label through Vm_PropertyChanged until
 * ViewWillDisappear unsubscribes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;

namespace Agreements
{
    /// <summary>
    /// The welcome page of a first launch or an upgrade: the page of the welcome address, and Continue,
    /// which goes on to the agreements or home. Without the internet an alert offers to try again (once; the
    /// page stays with Continue), or to leave the welcome for home.
    /// </summary>
    public class WelcomeViewController : BaseViewController
    {
        private readonly AgreementsPageViewModel _vm;
        private readonly NSTextField _welcomePage = NSTextField.CreateLabel(string.Empty);

        public WelcomeViewController(AgreementsPageViewModel vm)
        {
            _vm = vm;
            Name = "Welcome";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Title };
            _welcomePage.Identifier = "WelcomePage";
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_welcomePage);
            // The Continue title is read from the default resource module when the view loads, and
            // the press is handed straight to the view model.
            View.AddSubview(NSButton.CreateButton(ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("Continue.Content"), async () => await _vm.ContinueBasicAgreements()));
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            BeginInvokeOnMainThread(Load);
        }

        public override void ViewWillDisappear()
        {
            _vm.PropertyChanged -= Vm_PropertyChanged;
            base.ViewWillDisappear();
        }

        private async void Load()
        {
            _vm.PropertyChanged += Vm_PropertyChanged;
            await _vm.InitializeAgreementsSettings(_vm.ContentType);
            _welcomePage.StringValue = _vm.WelcomePageUrl ?? string.Empty;
            // Unlike the agreements page, this alert is shown for any content type.
            if (_vm.ShowNoInternetConnectionModal)
            {
                await ShowNoInternet();
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AgreementsPageViewModel.WelcomePageUrl))
            {
                InvokeOnMainThread(() => _welcomePage.StringValue = _vm.WelcomePageUrl ?? string.Empty);
            }
        }

        private async Task ShowNoInternet()
        {
            var strings = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default);
            var args = new AlertArguments(AlertStyle.Warning, strings.GetString("InternetErrorTitle"), strings.GetString("InternetDisconnectedWithRetryMsg"));
            args.AddButton(AlertButtonStyle.Primary, strings.GetString("TryAgainBtn.Content"), 1);
            args.AddButton(AlertButtonStyle.Secondary, "Cancel", 2);
            // Any answer other than Try again, including a dismissed alert with a null answer,
            // leaves the welcome content.
            var answer = await DisplayAlert(args);
            if (answer?.Value == 1)
            {
                // Try again goes through ContinueButtonHandler rather than reloading the page
                // here.
                await _vm.ContinueButtonHandler();
            }
            else
            {
                await _vm.ExitWelcomeContent();
            }
        }
    }
}
