/*
 * Shows the move-to-network text with a Keep USB button wired straight to the view model, plus two
 * error alerts, one for internet problems and one for same-network problems. The right button goes
 * to NextButtonHandler and home goes to CancelButtonHandler. Initialize runs the view model's
 * setup synchronously.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// Offers the printer attached by USB the move to the network, or to stay on USB.
    /// </summary>
    public class OobeFlexUsbToNetworkViewController : OobePageViewController<OobeFlexUsbToNetworkViewModel>
    {
        public OobeFlexUsbToNetworkViewController(OobeFlexUsbToNetworkViewModel vm)
            : base(vm)
        {
            AddLabel("FlexUsbToNetwork", string.Empty, () => Text("ForceUsbToNetworkBody/Text"));
            AddButton("KeepUsb", Text("KeepUsb/Content"), _vm.KeepUsbButtonHandler);
            // Dismissing either alert clears its flag directly on the view model instead of
            // through a handler. Both alerts offer only Continue, so the answer is ignored.
            AddAlert(nameof(vm.ShowInternetError), () => _vm.ShowInternetError, () => Alert(AlertStyle.Error, "ErrorInternetTitle/Text", Text("ErrorInternetDesc/Text"), "Continue/Content"),
                answer => _vm.ShowInternetError = false);
            AddAlert(nameof(vm.ShowNetworkError), () => _vm.ShowNetworkError, () => Alert(AlertStyle.Error, "SameNetworkHeader/Text", Text("SameNetworkDesc/Text"), "Continue/Content"),
                answer => _vm.ShowNetworkError = false);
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
