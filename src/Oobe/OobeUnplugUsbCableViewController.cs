/*
 * Asks the user to unplug the printer's USB cable while a header from the view model is shown. The
 * wizard's right and left buttons follow ShowOkButton and ShowBackButton, and the warning alert
 * follows ShowUnplugUsbCableDialog. Clicks on the wizard buttons and dismissing the alert are
 * passed to the view model's handlers.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer is on the network: the user unplugs its USB cable.
    /// </summary>
    public class OobeUnplugUsbCableViewController : OobePageViewController<OobeUnplugUSBCableViewModel>
    {
        public OobeUnplugUsbCableViewController(OobeUnplugUSBCableViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.TextHeader), () => _vm.TextHeader);
            Follow(nameof(vm.ShowOkButton), () => Wizard.RightButtonVisible = _vm.ShowOkButton);
            Follow(nameof(vm.ShowBackButton), () => Wizard.LeftButtonVisible = _vm.ShowBackButton);
            AddAlert(nameof(vm.ShowUnplugUsbCableDialog), () => _vm.ShowUnplugUsbCableDialog, () => Alert(AlertStyle.Warning, "OobeUnplugUSBCableTitle/Text", Text("UnplugUsb/Text"), "OK/Content"),
                answer => _vm.UnplugUsbDialogDismissHandler());
        }

        protected override Task Initialize()
        {
            // Initialization is started and a completed task is returned, so nothing here waits on
            // the view model.
            _vm.Initialize();
            return Task.CompletedTask;
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            // The handler's task is discarded, so the click returns at once and an exception from
            // it is not observed here.
            _ = _vm.NextButtonHandler();
        }

        public override void HandleLeftButtonClick(object sender, EventArgs args)
        {
            _vm.BackButtonHandler();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
