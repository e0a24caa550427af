/*
 * Shows a header and the printer's model name from the view model, with no buttons of its own.
 * Initialize runs the view model's setup synchronously and returns a completed task. The right
 * button goes to NextButtonHandler and home goes to CancelButtonHandler; the left button is not
 * handled here.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer a search found (or none): continue with it, or choose how to connect one.
    /// </summary>
    public class OobeDiscoveredPrinterFoundViewController : OobePageViewController<OobeDiscoveredPrinterFoundViewModel>
    {
        public OobeDiscoveredPrinterFoundViewController(OobeDiscoveredPrinterFoundViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.HeaderText), () => _vm.HeaderText);
            AddLabel("Printer", nameof(vm.PrinterModelName), () => _vm.PrinterModelName);
        }

        protected override Task Initialize()
        {
            _vm.Initialize();
            return Task.CompletedTask;
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
