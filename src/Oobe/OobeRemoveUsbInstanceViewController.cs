/*
 * Shows details and a note on removing the printer's USB queue, a button that opens the Print &
 * Scan pane of System Preferences, and an alert raised by ShowRemoveUsbInstanceFailedDialog.
 * Initialize returns the view model's own task. The right button goes to NextButtonHandler and
 * home goes to CancelButtonHandler.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer is on the network: the user removes its USB print queue from the Mac.
    /// </summary>
    public class OobeRemoveUsbInstanceViewController : OobePageViewController<OobeRemoveUSBInstanceViewModel>
    {
        public OobeRemoveUsbInstanceViewController(OobeRemoveUSBInstanceViewModel vm)
            : base(vm)
        {
            AddLabel("Details", nameof(vm.LocateUSBPrinterDetailsText), () => _vm.LocateUSBPrinterDetailsText);
            AddLabel("Note", nameof(vm.LocateUSBPrinterDetailsNoteText), () => _vm.LocateUSBPrinterDetailsNoteText);
            AddButton("OpenPrinters", Text("OpenPrintersAndScanners/Content"), async () =>
            {
                // The pane opens first and DeviceSettingsButtonHandler is awaited after, so the
                // preferences window appears without waiting on the view model.
                SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.PrintAndScan);
                await _vm.DeviceSettingsButtonHandler();
            });
            // The alert body is the view model's RemoveUSBInstancesErrorText as it stands, not a
            // localized key, and any answer calls the dismiss handler.
            AddAlert(nameof(vm.ShowRemoveUsbInstanceFailedDialog), () => _vm.ShowRemoveUsbInstanceFailedDialog,
                () => Alert(AlertStyle.Error, "RemoveUsbInstanceFailed_Title", _vm.RemoveUSBInstancesErrorText, "OK/Content"), answer => _vm.RemoveUsbInstanceFailedDialogDismissHandler());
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
