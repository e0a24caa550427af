/*
 * Shows the printer's network details as one label per row, kept in step with the view model while
 * the page is visible. It subscribes in ViewWillAppear and unsubscribes in ViewDidDisappear, and
 * every change runs Update. Update sets the waiting spinner and the notice, then passes each row's
 * text and its view-model visibility flag to Show, which makes the final hidden decision. The row
 * names serve both as dictionary keys and as view identifiers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.NetworkInformation;

namespace Settings
{
    /// <summary>
    /// Network information: how the printer is connected (Wi-Fi with its network and radio, Ethernet,
    /// USB, Wi-Fi Direct), its addresses and its Bonjour name, each shown where the view model says,
    /// or a notice that the printer gives none.
    /// </summary>
    public class NetworkInformationViewController : BaseViewController
    {
        private readonly NetworkInformationViewModel _vm;
        /// <summary>
        /// Keyed by the row names created in LoadView. Show looks labels up by these same names,
        /// and the indexer throws for any name not added here.
        /// </summary>
        private readonly Dictionary<string, NSTextField> _labels = new Dictionary<string, NSTextField>();
        private NSProgressIndicator _waiting;
        private NSTextField _notAvailable;

        public NetworkInformationViewController(NetworkInformationViewModel vm)
        {
            _vm = vm;
            Name = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("NetworkInformationExtDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 800, 600));
            _waiting = new NSProgressIndicator { Identifier = "WaitingForData" };
            View.AddSubview(_waiting);
            // The notice text comes from the device status resources, not from this page's own
            // resources.
            _notAvailable = NSTextField.CreateLabel(ResourceModule.GetRegisteredInstance(ResourceModuleId.DeviceStatus).GetString("DeviceStatus_UnableToConnect"));
            _notAvailable.Identifier = "InfoNotAvailable";
            View.AddSubview(_notAvailable);
            foreach (var name in new[] { "WifiNetworkStatus", "WifiNetworkName", "WifiOnOff", "EthernetNetworkStatus", "USBStatus", "WifiDirectOnOff", "IpAddress", "HostName", "MacAddress", "BonjourName" })
            {
                var label = NSTextField.CreateLabel(string.Empty);
                label.Identifier = name;
                _labels[name] = label;
                View.AddSubview(label);
            }
            // Fills the rows once at load; ViewWillAppear runs Update again after subscribing.
            Update();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _vm.PropertyChanged += Vm_PropertyChanged;
            // Refreshes after subscribing, so changes made while the page was hidden show at once.
            Update();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            _waiting.Hidden = !_vm.WaitingForData;
            _notAvailable.Hidden = !_vm.ShowInfoNotAvailable;
            // Rows passed true show whenever they have text; the other rows also need their
            // view-model flag. The Bonjour row shows if either the Wi-Fi flag or the Ethernet flag
            // is set.
            Show("WifiNetworkStatus", _vm.WifiNetworkStatus, true);
            Show("WifiNetworkName", _vm.WifiNetworkName, _vm.ShowWifiSettings);
            Show("WifiOnOff", _vm.WifiOnOff, true);
            Show("EthernetNetworkStatus", _vm.EthernetNetworkStatus, true);
            Show("USBStatus", _vm.USBStatus, _vm.ShowUSBConnection);
            Show("WifiDirectOnOff", _vm.WifiDirectOnOff, true);
            Show("IpAddress", _vm.IpAddress, true);
            Show("HostName", _vm.HostName, true);
            Show("MacAddress", _vm.MacAddress, true);
            Show("BonjourName", _vm.BonjourName, _vm.ShowBonjourNameWifi || _vm.ShowBonjourNameEthernet);
        }

        /// <summary>
        /// A row with no text is not shown, nor any while the printer gives no information.
        /// </summary>
        private void Show(string name, string text, bool shown)
        {
            _labels[name].StringValue = text ?? string.Empty;
            // For example, a Bonjour name with both Bonjour flags false is hidden, and while
            // ShowInfoNotAvailable is true every row is hidden whatever its text.
            _labels[name].Hidden = !shown || string.IsNullOrEmpty(text) || _vm.ShowInfoNotAvailable;
        }
    }
}
