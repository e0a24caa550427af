/*
 * Shows a found title, the printer's model name, and a button to pick another printer that is tied
 * to ShowChangePrinter. Initialize runs the view model's setup synchronously and returns a
 * completed task. The right button goes to NextButtonHandler and home goes to CancelButtonHandler.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer in setup mode found: continue to its network, or choose another printer.
    /// </summary>
    public class OobePrinterFoundViewController : OobePageViewController<OobePrinterFoundViewModel>
    {
        public OobePrinterFoundViewController(OobePrinterFoundViewModel vm)
            : base(vm)
        {
            // When HideFoundTitle is set, the label gets an empty string in place of the localized
            // found text.
            AddLabel("Found", nameof(vm.HideFoundTitle), () => _vm.HideFoundTitle ? string.Empty : Text("FindPrinterDone/Text"));
            AddLabel("Printer", nameof(vm.PrinterModelName), () => _vm.PrinterModelName);
            AddButton("ChangePrinter", Text("SelectNewPrinter_Title/Text"), _vm.ChangePrinterButtonHandler, nameof(vm.ShowChangePrinter), () => _vm.ShowChangePrinter);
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
