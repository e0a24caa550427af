/*
 * Lets the user pick the printer to set up from the view model's discovered devices, each shown as
 * its display name followed by its connection text in brackets. Choosing a printer, Refresh, "not
 * listed" and the answer to the offline alert are each passed to a view model handler. The list is
 * tied to WaitingForData, the progress indicator to IsVerifying and the warning alert to
 * IsOfflinePrinter.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printers found on the network or over USB, to choose the one to set up.
    /// </summary>
    public class OobeSelectDiscoveredPrinterViewController : OobePageViewController<OobeSelectDiscoveredPrinterViewModel>
    {
        public OobeSelectDiscoveredPrinterViewController(OobeSelectDiscoveredPrinterViewModel vm)
            : base(vm)
        {
            AddList("Printers", nameof(vm.WaitingForData), () => _vm.Devices, d => $"{d.DisplayName} [{d.ConnectionText}]", async d => await _vm.PrinterSelectedHandler(d));
            AddButton("Refresh", Text("RefreshBtn/Label"), async () => await _vm.RefreshButtonHandler());
            AddButton("NotListed", Text("PrinterNotListed/Content"), _vm.PrinterNotListedButtonHandler);
            AddProgress("Progress", nameof(vm.IsVerifying), () => _vm.IsVerifying);
            AddAlert(nameof(vm.IsOfflinePrinter), () => _vm.IsOfflinePrinter, () => Alert(AlertStyle.Warning, "PrinterOfflineErrorTitle/Text", Text("UnreachableOrOff"), "Continue/Content"),
                async answer => await _vm.OfflineDialogContinueHandler());
            // Hides the wizard's right button, so moving on is left to the list choice and the
            // buttons added above.
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
        }

        protected override Task Initialize()
        {
            // Returns the view model's initialization task, so the caller can await it.
            return _vm.Initialize();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
