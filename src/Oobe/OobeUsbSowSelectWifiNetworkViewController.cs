/*
 * Lists the Wi-Fi networks the view model reports, by SSID, and passes the chosen network to
 * SelectedWifiNetworkHandler. The heading switches to a no-network text while
 * NoWirelessNetworkFound is set. The wizard's right button is enabled to match
 * WifiNetworkSelected, so Next needs a network to be chosen first.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The Wi-Fi networks the printer attached by USB sees, to choose the one it is to join.
    /// </summary>
    public class OobeUsbSowSelectWifiNetworkViewController : OobePageViewController<OobeUsbSowSelectWifiNetworkViewModel>
    {
        public OobeUsbSowSelectWifiNetworkViewController(OobeUsbSowSelectWifiNetworkViewModel vm)
            : base(vm)
        {
            // The label's resource key comes from NoWirelessNetworkFound: true gives the
            // no-network text and false gives the select-network text.
            AddLabel("SelectNetwork", nameof(vm.NoWirelessNetworkFound), () => Text(_vm.NoWirelessNetworkFound ? "NoWifiNetworkFound/Text" : "SelectWifiNetwork/Text"));
            AddList("Networks", nameof(vm.WaitingForData), () => _vm.WirelessNetworksSource, n => n.SSID, _vm.SelectedWifiNetworkHandler);
            AddButton("Refresh", Text("RefreshBtn/Label"), async () => await _vm.RefreshButtonHandler());
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            Follow(nameof(vm.WifiNetworkSelected), () => Wizard.WizardRightButton.Enabled = _vm.WifiNetworkSelected);
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            // Next goes straight to the view model, which already holds the choice from
            // SelectedWifiNetworkHandler.
            _vm.NextButtonHandler();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
