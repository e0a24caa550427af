/*
 * Shows a searching label and a progress indicator while the printer is awaited, with the wizard's
 * right button hidden. Three error alerts follow the view model's ShowUsbError, ShowEthernetError
 * and ShowInternetError flags. The USB and Ethernet alerts offer two buttons and send each answer
 * to its own handler. The internet alert has Retry only.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// Waits for the printer to come on its connection.
    /// </summary>
    public class OobeWaitForPrinterViewController : OobePageViewController<OobeWaitForPrinterViewModel>
    {
        public OobeWaitForPrinterViewController(OobeWaitForPrinterViewModel vm)
            : base(vm)
        {
            AddLabel("Waiting", string.Empty, () => Text("SearchForPrinters/Text"));
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
            AddAlert(nameof(vm.ShowUsbError), () => _vm.ShowUsbError, () => Alert(AlertStyle.Error, "FindPrinterError/Text", Text("UsbConnectionDesc/Text"), "RetryBtn/Content", "Back/Content"),
                answer =>
                {
                    // Answer 0 is taken as Retry, the first button listed; any other answer, such
                    // as Back, goes to OnErrorCheckConnHandler.
                    if (answer == 0)
                    {
                        _vm.OnErrorUSBRetryHandler();
                    }
                    else
                    {
                        _vm.OnErrorCheckConnHandler();
                    }
                });
            AddAlert(nameof(vm.ShowEthernetError), () => _vm.ShowEthernetError, () => Alert(AlertStyle.Error, "FindPrinterError/Text", Text("EthernetError/Text"), "RetryBtn/Content", "TryWifi/Content"),
                answer =>
                {
                    // The same split applies here: 0 retries the Ethernet search, and anything
                    // else, such as Try Wi-Fi, goes to OnErrorTryWifiHandler.
                    if (answer == 0)
                    {
                        _vm.OnErrorEthernetRetryHandler();
                    }
                    else
                    {
                        _vm.OnErrorTryWifiHandler();
                    }
                });
            AddAlert(nameof(vm.ShowInternetError), () => _vm.ShowInternetError, () => Alert(AlertStyle.Error, "ErrorInternetTitle/Text", Text("ErrorInternetDesc2/Text"), "RetryBtn/Content"),
                answer => _vm.OnErrorOkHandler());
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
