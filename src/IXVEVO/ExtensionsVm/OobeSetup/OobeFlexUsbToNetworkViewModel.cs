using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Setup page that offers a printer attached by USB, whose business model allows either, the
    /// move to the Wi-Fi network, or to stay on USB.
    /// </summary>
    public class OobeFlexUsbToNetworkViewModel : OobeBaseUsbToNetworkViewModel
    {
        public OobeFlexUsbToNetworkViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeFlexUsbToNetwork, deviceManager, logger)
        {
        }

        /// <summary>
        /// Moves the printer to this computer's network over the USB cable, once the network is
        /// known.
        /// </summary>
        public async void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup && await CheckNetworks())
            {
                _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.TempUsb;
                _oobeSetupHelper.CumulativeStateString.Append(OobeProgressStates.FlexWifi.ToString() + ",");
                _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbToWifi;
                _oobeSetupHelper.IsUsbToWifi = true;
                _oobeSetupHelper.GoToPage(string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid) ? PageId.OobeUsbSowSelectWifiNetwork : PageId.OobePrinterNetwork, ExtensionEventArgs);
            }
        }

        /// <summary>
        /// Keeps the printer on USB: its online setup goes on over the cable.
        /// </summary>
        public void KeepUsbButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
                _oobeSetupHelper.CumulativeStateString.Append(OobeProgressStates.FlexUsb.ToString() + ",");
                _oobeSetupHelper.GoToPage(PageId.OobeStartOws, ExtensionEventArgs);
            }
        }
    }
}
