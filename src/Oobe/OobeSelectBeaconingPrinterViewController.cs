/*
 * Lists the view model's Devices by display name and passes each selection to
 * PrinterSelectedHandler. The page also has Refresh and printer-not-listed buttons, and a progress
 * indicator while WaitingForData is set. The wizard's right button is hidden and its click is not
 * handled here.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printers in setup mode found, to choose the one to set up.
    /// </summary>
    public class OobeSelectBeaconingPrinterViewController : OobePageViewController<OobeSelectBeaconingPrinterViewModel>
    {
        public OobeSelectBeaconingPrinterViewController(OobeSelectBeaconingPrinterViewModel vm)
            : base(vm)
        {
            AddList("Printers", nameof(vm.WaitingForData), () => _vm.Devices, d => d.DisplayName, _vm.PrinterSelectedHandler);
            AddButton("Refresh", Text("RefreshBtn/Label"), async () => await _vm.RefreshButtonHandler());
            AddButton("NotListed", Text("PrinterNotListed/Content"), _vm.PrinterNotListedButtonHandler);
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
        }

        protected override Task Initialize()
        {
            // Initialize starts the view model's setup without awaiting it and reports completion
            // at once.
            _vm.Initialize();
            return Task.CompletedTask;
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
