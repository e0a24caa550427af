/*
 * Shows the printer's header, name, address and a check text, with a progress indicator on
 * WaitingForPsdr and a button that opens the Print & Scan pane of System Preferences. Initialize
 * returns the view model's own task, so the page's start waits for it. The right and home buttons
 * go to the view model's next and cancel handlers.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer is not installed on the Mac: how to install it by hand.
    /// </summary>
    public class OobeManualInstallViewController : OobePageViewController<OobeManualInstallViewModel>
    {
        public OobeManualInstallViewController(OobeManualInstallViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.ManualInstallHeader), () => _vm.ManualInstallHeader);
            AddLabel("Printer", nameof(vm.PrinterDisplayName), () => _vm.PrinterDisplayName);
            AddLabel("Address", nameof(vm.PrinterIpAddress), () => _vm.PrinterIpAddress);
            AddLabel("Check", nameof(vm.ManualCheck3), () => _vm.ManualCheck3);
            AddProgress("Progress", nameof(vm.WaitingForPsdr), () => _vm.WaitingForPsdr);
            AddButton("OpenPrinters", Text("OpenPrintersAndScanners/Content"), async () =>
            {
                // The preferences pane opens before the handler is awaited, so it appears even
                // while the view model is still working.
                SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.PrintAndScan);
                await _vm.DeviceSettingsButtonHandler();
            });
            // The alert body is the printer's display name itself, not a localized text key, and
            // any answer calls the success handler.
            AddAlert(nameof(vm.ShowCompleteCheckmark), () => _vm.ShowCompleteCheckmark, () => Alert(AlertStyle.Information, "PrinterInfo_Installed", _vm.PrinterDisplayName, "OK/Content"),
                answer => _vm.InstallDriverSuccessOkButtonHandler());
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
