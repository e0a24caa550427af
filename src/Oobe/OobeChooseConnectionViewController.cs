/*
 * Shows the choice between Wi-Fi, Ethernet and USB as three radio buttons backed by the view
 * model's three selection flags. The page also has a help button, a progress indicator and a help
 * alert. Each radio's click handler and its state updater come from Radio, which keeps the flags
 * exclusive. The wizard's page buttons forward to the view model's next, back and cancel handlers.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// No printer was found: the user chooses how the printer is to be connected.
    /// </summary>
    public class OobeChooseConnectionViewController : OobePageViewController<OobeChooseConnectionViewModel>
    {
        public OobeChooseConnectionViewController(OobeChooseConnectionViewModel vm)
            : base(vm)
        {
            AddLabel("ChooseConnection", string.Empty, () => Text("ChooseConnectionTitle/Text"));
            Radio("Wifi", "ConnectionWifi/Content", nameof(vm.WifiSelected), () => _vm.WifiSelected, () => _vm.WifiSelected = true);
            Radio("Ethernet", "ConnectionEthernet/Content", nameof(vm.EthernetSelected), () => _vm.EthernetSelected, () => _vm.EthernetSelected = true);
            Radio("Usb", "ConnectionUsb/Content", nameof(vm.UsbSelected), () => _vm.UsbSelected, () => _vm.UsbSelected = true);
            AddButton("Info", Text("HELP/Content"), _vm.InfoButtonHandler);
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            AddAlert(nameof(vm.DisplayInfoHelpOverlay), () => _vm.DisplayInfoHelpOverlay, () => Alert(AlertStyle.Information, "ChooseConnectionTitle/Text", Text("ConnectionHelp/Text"), "Done/Content"),
                answer => _vm.InfoDismissHandler());
            Follow(nameof(vm.ShowOkButton), () => Wizard.RightButtonVisible = _vm.ShowOkButton);
            Follow(string.Empty, () => Wizard.LeftButtonVisible = true);
        }

        /// <summary>
        /// One of the three exclusive choices.
        /// </summary>
        private void Radio(string identifier, string titleKey, string property, Func<bool> selected, Action select)
        {
            // Clearing all three flags before select runs leaves exactly one flag set: clicking
            // Ethernet while Wifi is true ends with Wifi false and Ethernet true.
            // RadioButtonCheckedHandler runs only after the flags are settled, so it sees the new
            // choice.
            var radio = AddButton(identifier, Text(titleKey), () =>
            {
                _vm.WifiSelected = false;
                _vm.EthernetSelected = false;
                _vm.UsbSelected = false;
                select();
                _vm.RadioButtonCheckedHandler();
            });
            radio.SetButtonType(NSButtonType.Radio);
            // The state is recomputed from the selected getter and registered under this radio's
            // property name, so the On and Off marks come from the view model and not from the
            // click itself.
            Follow(property, () => radio.State = selected() ? NSCellStateValue.On : NSCellStateValue.Off);
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            // The task from NextButtonHandler is discarded, so the click returns at once without
            // waiting for it.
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
