/*
 * Drives the page shown once a printer is connected during setup, and decides where setup goes
 * next. FirstTimeInit must run first, because it stores the setup helper and resource instance
 * that Initialize and every handler use without null checks. Initialize resets the page, picks the
 * printer's display name, adds the brand prefix to it, fills in the connection text and checks
 * whether the model is supported, retrying with other names and a fresh product-info query.
 * NextButtonHandler saves the device if needed, then sends setup home (office mode or no
 * internet), to a USB business-model page, or to the OWS start page. The helper's CurrentState,
 * device records and cancel event are state shared with the other setup pages.
 */
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using System;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.OobeSetup
{

    public class OobePrinterConnectedViewModel : CancelPageViewModel
    {
        #region Private Members

        private readonly IDeviceManager _deviceManager;

        private IResourceInstance _resourceInstance;

        private IOobeSetupHelper _oobeSetupHelper;

        private readonly ILogHelper _logger;

        private readonly IDeveloperSettings _devSettings;

        private OobeExtCommandEventArgs _oobeArgs;

        private string _printerModelName;

        private string _clientNetworkSsid;

        private IAppSettings _appSettings;

        private bool _isOptedIn;

        private bool _showUnsupportedMessage;

        private string _bottomLineString;

        private bool _isNotWifi;

        private bool _waitingForData;

        #endregion

        #region Initializers

        /// <summary>
        /// Rejects null for each of the four services. The setup helper and resource instance are
        /// filled in later by FirstTimeInit, not here.
        /// </summary>
        public OobePrinterConnectedViewModel(IDeviceManager deviceManager, IAppSettings appSettings, ILogHelper logger,
            IDeveloperSettings devSettings) : base(PageId.OobePrinterConnected)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (deviceManager == null)
                throw new ArgumentNullException("deviceManager");
            if (appSettings == null)
                throw new ArgumentNullException("appSettings");
            if (devSettings == null)
                throw new ArgumentNullException("devSettings");

            _deviceManager = deviceManager;
            _logger = logger;
            _appSettings = appSettings;
            _devSettings = devSettings;
        }

        #endregion

        #region Public Members

        public string PrinterModelName
        {
            get { return _printerModelName; }
            set { SetProperty(ref _printerModelName, value); }
        }

        public string ClientNetworkSsid
        {
            get { return _clientNetworkSsid; }
            set { SetProperty(ref _clientNetworkSsid, value); }
        }

        public bool IsOptedIn
        {
            get { return _isOptedIn; }
            set { SetProperty(ref _isOptedIn, value); }
        }

        public bool ShowUnsupportedMessage
        {
            get { return _showUnsupportedMessage; }
            set { SetProperty(ref _showUnsupportedMessage, value); }
        }

        public string BottomLineString
        {
            get { return _bottomLineString; }
            set { SetProperty(ref _bottomLineString, value); }
        }

        /// <summary>
        /// Raises the change notification directly on every assignment instead of going through
        /// SetProperty as the other properties do.
        /// </summary>
        public bool IsNotWifi
        {
            get { return _isNotWifi; }
            set
            {
                _isNotWifi = value;
                OnPropertyChanged("IsNotWifi");
            }
        }

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        /// <summary>
        /// Call this before Initialize or any handler. It stores the args and helper, hands them to
        /// the base page through HelperObject and ExtensionEventArgs, and copies the OWS-session
        /// permission onto the helper so Initialize can read it.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
                throw new ArgumentNullException("oobeArgs");
            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null)
                throw new ArgumentNullException("_oobeSetupHelper");

            HelperObject = _oobeSetupHelper;
            ExtensionEventArgs = _oobeArgs;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public async Task NextButtonHandler()
        {
            // Once the helper reports that setup is being exited, the button does nothing.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                WaitingForData = true;
                if (!_oobeSetupHelper.IsDeviceSaved)
                {
                    // The device is saved only if the helper has not already done so. The save is
                    // awaited so that routing sees the saved device.
                    await _oobeSetupHelper.CheckAssociatednessSaveDevice();
                }

                IsDeviceConnected = true;

                // Office mode skips the internet probe and the OWS routing. On the UI thread the
                // state passes through the no-opt-in completion to OWS complete, and then setup
                // goes home.
                if (_devSettings.IsOfficeModeOn)
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                    {
                        _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmpltNoOptIn;
                        WaitingForData = false;
                        _oobeSetupHelper.CurrentState = OobeProgressStates.OwsCmplt;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                    });
                    return;
                }

                // The pre-decrement means at most four probes, not five: retries runs 4, 3, 2, 1
                // and the loop stops at 0. With a one-second delay after each failed probe, being
                // fully offline costs about four seconds.
                int retries = 5;
                bool okInternet = false;
                while (!okInternet && --retries > 0)
                {
                    okInternet = _oobeSetupHelper.ConnectionHelper.IsInternetAvailable();
                    if (!okInternet)
                        await Task.Delay(1000);
                }

                // The busy flag is cleared before either branch navigates away.
                WaitingForData = false;
                if (!okInternet)
                {
                    _logger?.LogInfo("No Internet (we are on Wifi) cannot go to OWS");

                    IsOptedIn = false;
                    _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmpltNoInternet;
                    _oobeSetupHelper.GoHome(_oobeArgs);
                }
                else
                {
                    // Only a printer reached over USB that has no network connection of its own
                    // has its business model checked. Every other case goes straight to the OWS
                    // start page below.
                    if ((_oobeSetupHelper.CurrentDevice != null) && (_oobeSetupHelper.CurrentDevice.IsNetworkConnected == false) && (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb))
                    {
                        // E2E goes to the USB soft-landing page, and Flex only with offer value 1
                        // goes to the USB-to-network page. A failed lookup, or a model matching
                        // neither rule, falls through to the OWS start page.
                        if (await _oobeSetupHelper.CheckPrinterBizModel())
                        {
                            if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobeUsbSoftLanding, _oobeArgs);
                                return;
                            }
                            else if ((_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex) && (_oobeSetupHelper.PrinterBizModelOffer == 1))
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobeFlexUsbToNetwork, _oobeArgs);
                                return;
                            }
                        }
                        else
                        {
                            _logger.LogError("Could not get BizModel from cloudservices");
                        }
                    }

                    _oobeSetupHelper.GoToPage(PageId.OobeStartOws, _oobeArgs);
                }
            }
        }

        /// <summary>
        /// Registered as the title bar's cancel action in Initialize. Because it is async void, the
        /// caller returns before the status update finishes and the confirmation appears.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
            // Removing the handler before adding it keeps exactly one subscription however many
            // times Cancel is pressed.
            _oobeSetupHelper.CancelEvent -= PrinterConnectedOnCancelEvent;
            _oobeSetupHelper.CancelEvent += PrinterConnectedOnCancelEvent;
        }


        /// <summary>
        /// Leaves setup with the device-unsupported state after the unsupported message is hidden.
        /// </summary>
        public void DismissButtonHandler()
        {
            ShowUnsupportedMessage = false;
            IsOptedIn = false;
            _oobeSetupHelper.CurrentState = OobeProgressStates.DevUnsupported;
            _oobeSetupHelper.GoHome(_oobeArgs);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Depends on FirstTimeInit. The order matters: the fields are reset, the display name is
        /// resolved and prefixed, the connection text is set, and only then is support checked
        /// against the prefixed name.
        /// </summary>
        public async Task Initialize()
        {
            PrinterModelName = string.Empty;
            ClientNetworkSsid = string.Empty;
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true); // Cancel only option
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton();
            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmplt;
            ShowCancelConfirmation = false;
            IsDeviceConnected = true;
            WaitingForData = false;

            // The opt-in flag mirrors the helper's session permission and chooses which
            // bottom-line resource string is shown.
            IsOptedIn = _oobeSetupHelper.CanCreateOwsSession;
            _logger?.LogInfo(string.Format("CanCreateOwsSession={0}", IsOptedIn));
            if (!IsOptedIn)
            {
                _logger?.LogError("CanCreateOwsSession can be false only for OEM");
            }
            BottomLineString = IsOptedIn ? _resourceInstance.GetString("ConnectionDoneDesc/Text") : _resourceInstance.GetString("PrinterConnectedNoOptIn/Text");

            // Name sources in priority order: discovered printer info, then the current device,
            // then the network display name.
            if (_oobeSetupHelper.DiscoveredPrinterInfo != null)
                PrinterModelName = _oobeSetupHelper.DiscoveredPrinterInfo.ModelName;
            else if (_oobeSetupHelper.CurrentDevice != null)
                PrinterModelName = _oobeSetupHelper.CurrentDevice.ModelName;
            else
                PrinterModelName = _oobeSetupHelper.NetworkPrinterDisplayName;

            UpdateClientNetwork();

            if (!string.IsNullOrEmpty(PrinterModelName))
            {
                // Names without the brand prefix get it added, and the prefixed name is written
                // back to whichever source supplied it. Names starting with "Velvito" are left as
                // they are. For example, "Envy 6000" becomes "IXVEVO Envy 6000".
                if (!PrinterModelName.StartsWith("IXVEVO ", StringComparison.OrdinalIgnoreCase) && !PrinterModelName.StartsWith("Velvito", StringComparison.OrdinalIgnoreCase))
                {
                    PrinterModelName = "IXVEVO " + PrinterModelName;
                    if (_oobeSetupHelper.DiscoveredPrinterInfo != null)
                    {
                        _oobeSetupHelper.DiscoveredPrinterInfo.ModelName = PrinterModelName;
                        // The series name also gets the prefix, unless it is empty or already
                        // starts with it.
                        if (!string.IsNullOrEmpty(_oobeSetupHelper.DiscoveredPrinterInfo.ModelSeriesName)
                            && !_oobeSetupHelper.DiscoveredPrinterInfo.ModelSeriesName.StartsWith("IXVEVO ", StringComparison.OrdinalIgnoreCase))
                            _oobeSetupHelper.DiscoveredPrinterInfo.ModelSeriesName = "IXVEVO " + _oobeSetupHelper.DiscoveredPrinterInfo.ModelSeriesName;
                    }
                    else if (_oobeSetupHelper.CurrentDevice != null)
                    {
                        _oobeSetupHelper.CurrentDevice.ModelName = PrinterModelName;
                        if (!string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.ModelSeriesName)
                            && !_oobeSetupHelper.CurrentDevice.ModelSeriesName.StartsWith("IXVEVO ", StringComparison.OrdinalIgnoreCase))
                            _oobeSetupHelper.CurrentDevice.ModelSeriesName = "IXVEVO " + _oobeSetupHelper.CurrentDevice.ModelSeriesName;
                    }
                    else
                    {
                        _oobeSetupHelper.NetworkPrinterDisplayName = PrinterModelName;
                    }
                }
                _logger?.LogInfo("CheckSupportedModel=" + PrinterModelName);
                // Without a current device, this is the only check. With one, the device's
                // ModelName and ModelSeriesName are each tried only if they differ from the name
                // already tried, and each try happens only while the model is still unsupported.
                bool modelSupported = await _deviceManager.CharacteristicsService.IsModelSupported(PrinterModelName);
                if (!modelSupported && _oobeSetupHelper.CurrentDevice != null)
                {
                    if (PrinterModelName != _oobeSetupHelper.CurrentDevice.ModelName)
                    {
                        _logger?.LogInfo("CheckSupportedModel ddc ModelName=" + _oobeSetupHelper.CurrentDevice.ModelName);
                        modelSupported = await _deviceManager.CharacteristicsService.IsModelSupported(_oobeSetupHelper.CurrentDevice.ModelName);
                    }
                    if (!modelSupported && PrinterModelName != _oobeSetupHelper.CurrentDevice.ModelSeriesName)
                    {
                        _logger?.LogInfo("CheckSupportedModel ddc ModelSeriesName=" + _oobeSetupHelper.CurrentDevice.ModelSeriesName);
                        modelSupported = await _deviceManager.CharacteristicsService.IsModelSupported(_oobeSetupHelper.CurrentDevice.ModelSeriesName);
                    }
                    if (!modelSupported)
                    {
                        _logger?.LogInfo("CheckSupportedModel call getProductInfo");
                        ProductInfoContainer pic = null;
                        // The product info arrives through the callback, so a true result and a
                        // non-null value are both required. The device's names are overwritten
                        // with the fresh values even if the checks that follow still fail.
                        if (await _deviceManager.DeviceOperationService.GetProductInfo(_oobeSetupHelper.CurrentDevice, (value) => pic = value) && (pic != null))
                        {
                            _oobeSetupHelper.CurrentDevice.ModelName = pic.ModelName;
                            _oobeSetupHelper.CurrentDevice.ModelSeriesName = pic.ModelNameFamily;
                            if (PrinterModelName != pic.ModelName)
                            {
                                _logger?.LogInfo("CheckSupportedModel new ModelName=" + _oobeSetupHelper.CurrentDevice.ModelName);
                                modelSupported = await _deviceManager.CharacteristicsService.IsModelSupported(_oobeSetupHelper.CurrentDevice.ModelName);
                            }
                            if (!modelSupported && PrinterModelName != pic.ModelNameFamily)
                            {
                                _logger?.LogInfo("CheckSupportedModel new ModelNameFamily=" + pic.ModelNameFamily);
                                modelSupported = await _deviceManager.CharacteristicsService.IsModelSupported(pic.ModelNameFamily);
                            }
                        }
                    }
                }
                if (modelSupported)
                {
                    // The save is not awaited, so Initialize finishes while it is still running.
                    _oobeSetupHelper.CheckAssociatednessSaveDevice();
                    IsDeviceConnected = true;
                }
                else
                {
                    // The unsupported message stays up until DismissButtonHandler hides it and
                    // leaves setup.
                    ShowUnsupportedMessage = true;
                }
            }
            else
            {
                // An empty name skips the support check entirely; it is only logged.
                _logger?.LogInfo("CheckSupportedModel is empty");
            }
        }

        /// <summary>
        /// Wi-Fi with a known SSID shows the SSID. A network-connected device with no SSID shows
        /// the Ethernet text. Otherwise the text follows the connection type, USB or temporary USB
        /// giving the USB text. Any other type leaves ClientNetworkSsid unchanged while still
        /// setting IsNotWifi. No current device, or one without a network connection, falls to the
        /// USB text.
        /// </summary>
        public void UpdateClientNetwork()
        {
            if (!string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid) && (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Wifi))
            {
                IsNotWifi = false;
                ClientNetworkSsid = _oobeSetupHelper.ConnectedSsid;
            }
            else if ((_oobeSetupHelper.CurrentDevice != null) && (_oobeSetupHelper.CurrentDevice.IsNetworkConnected))
            {
                if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
                {
                    IsNotWifi = true;
                    ClientNetworkSsid = _resourceInstance.GetString("ConnectedToEthernet/Text");
                }
                else if (_oobeSetupHelper.ConnectionTypeSelected != ConnectionType.Wifi)
                {
                    IsNotWifi = true;
                    if ((_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb) || (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb))
                    {
                        ClientNetworkSsid = _resourceInstance.GetString("ConnectedToUsb/Text");
                    }
                    else if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Ethernet)
                    {
                        ClientNetworkSsid = _resourceInstance.GetString("ConnectedToEthernet/Text");
                    }
                }
            }
            else
            {
                IsNotWifi = true;
                ClientNetworkSsid = _resourceInstance.GetString("ConnectedToUsb/Text");
            }
        }

        public void PrinterConnectedOnCancelEvent(object sender, object o)
        {
            _logger?.LogEnter(string.Format("Cancelling before OWS old:{0}", _oobeSetupHelper.NumberOfOobeFlowEntries));
            // Undoes one flow-entry count, but only when a device exists, a session is allowed and
            // the count is at least 1, so it never goes negative. For example, 2 becomes 1. The
            // save is not awaited.
            if (_oobeSetupHelper.CurrentDevice != null && _oobeSetupHelper.CanCreateOwsSession && _oobeSetupHelper.CurrentDevice.OobeFlowEntries >= 1)
            {
                _oobeSetupHelper.CurrentDevice.OobeFlowEntries--;
                _oobeSetupHelper.DeviceManager.SaveApplicationDevicesAsync();
            }
            _logger?.LogExit();
        }
        #endregion
    }
}
