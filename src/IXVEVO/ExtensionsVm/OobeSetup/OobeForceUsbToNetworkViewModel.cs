/*
 * This view model runs a setup page where the user must choose Wi-Fi or Ethernet for a printer
 * that is reached over USB. Initialize clears the page state and picks up the event args and
 * shared setup helper. RadioButtonHandler turns the raw radio-button values into selection flags
 * and enables Continue. NextButtonHandler runs the network check, decides whether the page may
 * move on, records the choice on the shared helper and navigates. The two error flags are cleared
 * by RetryHandler and NetworkErrorOkHandler.
 */
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using System;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class OobeForceUsbToNetworkViewModel : OobeBaseUsbToNetworkViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private IResourceInstance _resourceInstance;
        private readonly ILogHelper _logger;
        private OobeExtCommandEventArgs _oobeArgs;
        private string _header;
        /// <summary>
        /// These selection flags are set only by RadioButtonHandler. NextButtonHandler reads them
        /// to choose the connection settings and the next page.
        /// </summary>
        private bool _isWifiSelection;
        private bool _isEthernetSelection;
        /// <summary>
        /// These back the bound radio-button values exposed as WifiSelected and EthernetSelected.
        /// </summary>
        private bool _ethernetRb;
        private bool _wifiRb;
        private bool _enableContinueButton;
        private bool _showInternetError;
        private bool _showNetworkError;
        /// <summary>
        /// When true, NextButtonHandler lets Ethernet continue even if a Wi-Fi SSID and network
        /// info are present.
        /// </summary>
        private bool _hasMultipleNetworks;

        public OobeForceUsbToNetworkViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeForceUsbToNetwork, deviceManager, logger)
        {

        }
        
        public bool IsEthernetSelection
        {
            get { return _isEthernetSelection; }
            set { SetProperty(ref _isEthernetSelection, value, "IsEthernetSelection"); }
        }
        public bool IsWifiSelection
        {
            get { return _isWifiSelection; }
            set { SetProperty(ref _isWifiSelection, value, "IsWifiSelection"); }
        }

        public bool WifiSelected
        {
            get { return _wifiRb; }
            set { SetProperty(ref _wifiRb, value, "WifiSelected"); }
        }

        public bool EthernetSelected
        {
            get { return _ethernetRb; }
            set { SetProperty(ref _ethernetRb, value, "EthernetSelected"); }
        }

        /// <summary>
        /// Wi-Fi only needs CheckNetworks to succeed. Ethernet also needs an empty SSID, null Wi-Fi
        /// info or multiple networks. Because this method is async void, callers cannot await it or
        /// catch its exceptions.
        /// </summary>
        public async void NextButtonHandler()
        {
            // Nothing happens once the helper reports that setup is being exited.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                bool okToContinue = false;
                bool success;

                success = await CheckNetworks();

                if (WifiSelected)
                {
                    if (success)
                    {
                        okToContinue = true;
                    }
                }
                else if (EthernetSelected) //Ethernet
                {
                    _logger?.LogInfo(LogLevel.Info, $"EthernetSelected ssid:{_oobeSetupHelper.ConnectedSsid} wifiNetw:{_oobeSetupHelper.ConnectedWifiNetworkInfo}");
                    if (success)
                    {
                        // For example, with a non-empty SSID, non-null Wi-Fi info and
                        // _hasMultipleNetworks false, Ethernet is blocked and the network error is
                        // shown.
                        if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid) || (_oobeSetupHelper.ConnectedWifiNetworkInfo == null) || _hasMultipleNetworks)
                        {
                            //No wifi conn detected continue.
                            okToContinue = true;
                        }
                    }
                    // The network error is raised only while the internet error is hidden, so the
                    // two never show together from this path.
                    if (!okToContinue && !ShowInternetError)
                    {
                        _logger?.LogInfo(LogLevel.Info, $"ShowNetworkError is setting as true : success:{success}, ConnectedSsid:{_oobeSetupHelper?.ConnectedSsid}, Is ConnectedWifiNetworkInfo null:{_oobeSetupHelper.ConnectedWifiNetworkInfo == null} _hasMultipleNetworks:{_hasMultipleNetworks}", true);
                        ShowNetworkError = true;
                    }
                }

                if (okToContinue)
                {
                    // This branches on the committed selection flags rather than the radio values;
                    // after RadioButtonHandler the two agree.
                    if (IsWifiSelection)
                    {
                        // For Wi-Fi the connection type stays temporary USB while the printer
                        // moves to Wi-Fi. Each choice appends a comma-terminated entry to the
                        // progress string.
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.TempUsb;
                        _oobeSetupHelper.CumulativeStateString.Append(OobeProgressStates.ForceWifi.ToString() + ",");
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbToWifi;
                        _oobeSetupHelper.IsUsbToWifi = true;
                        _oobeSetupHelper.IsUsbToEthernet = false;
                        // With no known SSID the user must pick a Wi-Fi network first; otherwise
                        // the flow goes straight to the printer network page.
                        if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
                        {
                            _oobeSetupHelper.GoToPage(PageId.OobeUsbSowSelectWifiNetwork, _oobeArgs);
                        }
                        else
                        {
                            _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);
                        }
                    }
                    else if (IsEthernetSelection)
                    {
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
                        _oobeSetupHelper.CumulativeStateString.Append(OobeProgressStates.ForceEth.ToString() + ",");
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.Ethernet;
                        _oobeSetupHelper.IsUsbToWifi = false;
                        _oobeSetupHelper.IsUsbToEthernet = true;
                        _oobeSetupHelper.GoToPage(PageId.OobeConnectionEthernet, _oobeArgs);
                    }
                }
            }
        }

        /// <summary>
        /// The base initialization runs first. Then every flag is reset so each visit starts with
        /// nothing selected, Continue disabled and both errors hidden.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();

            // Args and helper are filled only while null, so later calls keep the first values. If
            // ExtensionEventArgs is not an OobeExtCommandEventArgs, the cast yields null.
            if (_oobeArgs == null)
            {
                _oobeArgs = this.ExtensionEventArgs as OobeExtCommandEventArgs;
            }

            if (_oobeSetupHelper == null)
            {
                _oobeSetupHelper = HelperObject;
            }

            WifiSelected = false;
            EthernetSelected = false;
            IsWifiSelection = false;
            IsEthernetSelection = false;
            EnableContinueButton = false;
            ShowInternetError = false;
            ShowNetworkError = false;

        }

        /// <summary>
        /// Wi-Fi wins if both radio values are true. When neither is set, Continue is disabled but
        /// the earlier selection flags are left unchanged.
        /// </summary>
        public void RadioButtonHandler()
        {
            if (WifiSelected)
            {
                IsWifiSelection = true;
                IsEthernetSelection = false;
                EnableContinueButton = true;
            }
            else if (EthernetSelected)
            {
                IsWifiSelection = false;
                IsEthernetSelection = true;
                EnableContinueButton = true;
            }
            else
            {
                EnableContinueButton = false;
            }
        }

        public void RetryHandler()
        {
            if (ShowInternetError)
            {
                ShowInternetError = false;
            }
        }

        public void NetworkErrorOkHandler()
        {
            if (ShowNetworkError)
            {
                ShowNetworkError = false;
            }
        }
    }
}
