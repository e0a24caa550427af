/*
 * Shows either the agreements page or the app usage data opt-in, using one AgreementsPageViewModel
 * whose ContentType picks both the layout and the behaviour. The constructor sets the title and
 * toolbar, and wires the switch's handler only for the opt-in. LoadView lays out the controls.
 * ViewDidAppear queues Load, which subscribes to the view model, initialises it, and copies its
 * statement and choice into the controls. ViewWillDisappear drops the subscription, so a page
 * shown again subscribes again in Load. Statement changes that arrive later, such as after the
 * no-internet retry, reach the label through Vm_PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;

namespace Agreements
{
    /// <summary>
    /// The agreements page of a first launch or an upgrade (the consent service's statement, the app usage
    /// data choice and Accept, which saves and sends the consents and goes on), or the app usage data opt-in
    /// of the menu, where turning the choice on or off saves and sends it at once. Without the internet an
    /// alert offers to load the statement again.
    /// </summary>
    public class AgreementsViewController : BaseViewController
    {
        private readonly AgreementsPageViewModel _vm;
        private readonly NSTextField _statement = NSTextField.CreateLabel(string.Empty);
        private readonly NSButton _usageData;

        public AgreementsViewController(AgreementsPageViewModel vm)
        {
            _vm = vm;
            var optIn = vm.ContentType == ContentType.OptinSettings;
            Name = optIn ? "App usage data" : "Agreements";
            ToolbarItems = optIn ? new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title } : new List<ToolbarItem> { ToolbarItem.Title };
            _statement.Identifier = "Statement";
            _usageData = new NSButton { Title = "Share app usage data", Identifier = "UsageData" };
            _usageData.SetButtonType(NSButtonType.Switch);
            // Only OptinSettings saves on every toggle; any other content type leaves the choice
            // to be read when Accept is pressed.
            if (optIn)
            {
                _usageData.Activated += (sender, e) => UsageDataChanged();
            }
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            // Every content type except OobeAgreement shows the switch alone, with no statement
            // and no Accept button.
            if (_vm.ContentType != ContentType.OobeAgreement)
            {
                View.AddSubview(_usageData);
                return;
            }
            View.AddSubview(_statement);
            View.AddSubview(_usageData);
            // Accept passes the switch's state at the moment of the press; an off or mixed state
            // counts as not opted in.
            View.AddSubview(NSButton.CreateButton("Accept", async () => await _vm.AppUsageDataOptInHandler(_usageData.State == NSCellStateValue.On)));
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Queued on the main thread, so Load runs after ViewDidAppear has returned, not inside
            // it.
            BeginInvokeOnMainThread(Load);
        }

        public override void ViewWillDisappear()
        {
            // Undoes the subscription made in Load; without this, the view model would keep
            // updating this hidden page.
            _vm.PropertyChanged -= Vm_PropertyChanged;
            base.ViewWillDisappear();
        }

        private async void Load()
        {
            _vm.PropertyChanged += Vm_PropertyChanged;
            await _vm.InitializeAgreementsSettings(_vm.ContentType);
            _statement.StringValue = _vm.PeptoStatement ?? string.Empty;
            // A null choice shows as off.
            _usageData.State = _vm.IsAppUsageDataOptedIn == true ? NSCellStateValue.On : NSCellStateValue.Off;
            // The no-internet alert is offered only on the agreements page, never on the opt-in.
            if (_vm.ContentType == ContentType.OobeAgreement && _vm.ShowNoInternetConnectionModal)
            {
                await ShowNoInternet();
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AgreementsPageViewModel.PeptoStatement))
            {
                // The label is written on the main thread, whichever thread raises the event.
                InvokeOnMainThread(() => _statement.StringValue = _vm.PeptoStatement ?? string.Empty);
            }
        }

        private async void UsageDataChanged()
        {
            var optedIn = _usageData.State == NSCellStateValue.On;
            // The choice is set and saved before it is sent, so it is kept even if sending fails.
            // When UpdatePeptoConsent returns false, the choice is also saved as a temporary
            // Alpaca value in the agreements settings file.
            _vm.IsAppUsageDataOptedIn = optedIn;
            await _vm.SaveAppUsageDataSetting();
            if (!await _vm.UpdatePeptoConsent(optedIn))
            {
                await new ContentCommonHelper(AppDelegate.AppSettings, AppDelegate.SettingsVersion) { AppSettingsXml = MainWindowController.AgreementsSettingsFile }.SaveTemporaryAlpacaValue(optedIn);
            }
        }

        private async Task ShowNoInternet()
        {
            var strings = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default);
            var args = new AlertArguments(AlertStyle.Warning, strings.GetString("InternetErrorTitle"), strings.GetString("InternetDisconnectedWithRetryMsg"));
            args.AddButton(AlertButtonStyle.Primary, strings.GetString("TryAgainBtn.Content"), 1);
            args.AddButton(AlertButtonStyle.Secondary, "Cancel", 2);
            // Only Try again (value 1) reloads the statement; Cancel, or a dismissed alert with a
            // null answer, leaves the page as it is.
            if ((await DisplayAlert(args))?.Value == 1)
            {
                await _vm.LoadPeptoStatement();
            }
        }
    }
}
