/*
 * Shows a header and the printer's model name, and ties the Enabled state of the wizard's right
 * button to the view model's WaitingForData flag. Initialize returns the view model's own task.
 * The right button goes to NextButtonHandler and home goes to CancelButtonHandler.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer's online setup is done: its print queue is installed, then setup goes on.
    /// </summary>
    public class OobeOwsDoneViewController : OobePageViewController<OobeOwsDoneViewModel>
    {
        public OobeOwsDoneViewController(OobeOwsDoneViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.HeaderText), () => _vm.HeaderText);
            AddLabel("Printer", string.Empty, () => _vm.PrinterModelName);
            Follow(nameof(vm.WaitingForData), () => Wizard.WizardRightButton.Enabled = _vm.WaitingForData);
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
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
