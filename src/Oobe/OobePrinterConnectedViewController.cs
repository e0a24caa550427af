/*
 * Shows the printer's model name, the network name and a bottom line, with a progress indicator on
 * WaitingForData and an alert when ShowUnsupportedMessage is set. Initialize returns the view
 * model's own task, and home goes to CancelButtonHandler.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer is connected: the network it is on, then its online setup.
    /// </summary>
    public class OobePrinterConnectedViewController : OobePageViewController<OobePrinterConnectedViewModel>
    {
        public OobePrinterConnectedViewController(OobePrinterConnectedViewModel vm)
            : base(vm)
        {
            AddLabel("Printer", nameof(vm.PrinterModelName), () => _vm.PrinterModelName);
            AddLabel("Network", nameof(vm.ClientNetworkSsid), () => _vm.ClientNetworkSsid);
            AddLabel("Description", nameof(vm.BottomLineString), () => _vm.BottomLineString);
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            // The unsupported alert has only an OK button, so its answer is ignored and
            // DismissButtonHandler runs.
            AddAlert(nameof(vm.ShowUnsupportedMessage), () => _vm.ShowUnsupportedMessage, () => Alert(AlertStyle.Error, "NotSupported/Text", Text("FeatureNotAvailable/Text"), "OK/Content"),
                answer => _vm.DismissButtonHandler());
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            // The returned task is discarded, so the click returns without waiting for the next
            // step.
            _ = _vm.NextButtonHandler();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
