/*
 * Drives the setup page where the user supplies the security key for the Wi-Fi network this
 * computer is connected to, so the printer can be put on that network. FirstTimeInit must run
 * first: it stores the command arguments and the shared setup helper that nearly every property
 * and handler reads. Initialize then resets the page flags, looks up the connected non-beacon
 * network through GetNewSsid when none is known yet, checks whether a 5 GHz-only network suits the
 * printer, and picks which buttons and dialogs to show from the helper's current state.
 * NextButtonHandler validates the key, writes it into the helper and navigates on to the
 * connections page unless a 5 GHz mismatch is flagged. The consent handlers can fetch the
 * passphrase through the helper's diagnostics and feed it into the same NextButtonHandler path.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Net.NetworkInformation;
using IXVEVO.Jarvis.Definitions;
using System.Diagnostics;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// This class contains all the properties and methods for the OobeNetworkCredentialsPage (Screen shown when there is no SSID in Printer during ForceWifi is true. 
    /// We show a page to enter the passcode of the network to use it for connection
    /// </summary>
    public class OobePrinterNetworkViewModel : CancelPageViewModel
    {
        /// <summary>
        /// Used only by Initialize, to ask a printer attached over temporary USB whether it
        /// supports 5 GHz networks.
        /// </summary>
        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// Assigned in FirstTimeInit; PlaceholderText and AccessNetwork read it, so reading them
        /// before FirstTimeInit throws a NullReferenceException.
        /// </summary>
        private IResourceInstance _resourceInstance;

        private bool _waitingForData;

        /// <summary>
        /// Shared setup helper assigned in FirstTimeInit; SSID, network info, key, connection type
        /// and progress state live here and persist across setup pages.
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;

        private ILogHelper _logger;

        /// <summary>
        /// Kept so every navigation from this page passes the same argument object on to the next
        /// page.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;
        

        /// <param name="deviceManager"></param>
        /// <param name="logger"></param>
        public OobePrinterNetworkViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobePrinterNetwork)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (deviceManager == null)
                throw new ArgumentNullException(nameof(deviceManager));

            _deviceManager = deviceManager;
            _logger = logger;
        }

        /// <summary>
        /// This property notifies page that communication has happened with the device and viewmodel has recieved events after communication.
        /// </summary>
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }


        private string _printerModelName;

        private bool _showChangeNetworkButton;

        private bool _showBackButton;
        private bool _showChangeNetworkOverlay;
        private bool _showChangePrinter;

        private string _clientNetworkSsid;
        private string _placeholderText;
        private string _clientNetworkSecurityKey;

        private bool _displaySecurityError;
        private bool _showHelpInfoOverlay;
        private bool _display5GHzError;
        private bool _hidePasswordField;
        private bool _displayUserConsentDialog;
        private bool _displayAccessingDialog;
        private bool _displayAccessErrorDialog;
        private bool _canRunDiagnostics;

        public bool ShowChangeNetworkButton
        {
            get { return _showChangeNetworkButton; }
            set { SetProperty(ref _showChangeNetworkButton, value); }
        }

        public bool ShowBackButton
        {
            get { return _showBackButton; }
            set { SetProperty(ref _showBackButton, value); }
        }

        public bool ShowChangePrinter
        {
            get { return _showChangePrinter; }
            set { SetProperty(ref _showChangePrinter, value); }
        }


        /// <summary>
        /// The getter recomputes on every read in priority order: the current device's model name,
        /// then the discovered printer's model name, then the helper's network display name; a
        /// value given to the setter is therefore replaced on the next read.
        /// </summary>
        public string PrinterModelName
        {
            get
            {
                if (_oobeSetupHelper.CurrentDevice != null)
                {
                    _printerModelName = _oobeSetupHelper.CurrentDevice.ModelName;
                }
                else if (_oobeSetupHelper.DiscoveredPrinterInfo != null)
                {
                    //This condition only occurs in OOBE Flow, when CurrentDevice is null (because we donot communicate with Printer until the end). 
                    _printerModelName = _oobeSetupHelper.DiscoveredPrinterInfo.ModelName;
                }
                else 
                {
                    _printerModelName = _oobeSetupHelper.NetworkPrinterDisplayName;
                }
                return _printerModelName;
            }
            set { SetProperty(ref _printerModelName, value); }
        }


        public bool DisplayChangeNetworkDialog
        {
            get { return _showChangeNetworkOverlay; }
            set { SetProperty(ref _showChangeNetworkOverlay, value); }
        }

        /// <summary>
        /// The getter always returns the helper's ConnectedSsid, so after the helper changes the
        /// view only refreshes when a change notification is raised by name, as
        /// ChangeNetworkDialogDoneHandler does.
        /// </summary>
        public string ClientNetworkSsid
        {
            get
            {
                // We get the Client Network Ssid from Helper
                _clientNetworkSsid = _oobeSetupHelper.ConnectedSsid;

                return _clientNetworkSsid;
            }
            set { SetProperty(ref _clientNetworkSsid, value); }
        }

        public string ClientNetworkSecurityKey
        {
            get { return _clientNetworkSecurityKey; }
            set { SetProperty(ref _clientNetworkSecurityKey, value); }
        }

        /// <summary>
        /// Loaded lazily from the resource instance whenever the stored text is null or empty, so
        /// setting it to an empty string makes the next read reload the resource text.
        /// </summary>
        public string PlaceholderText
        {
            get
            {
                if (string.IsNullOrEmpty(_placeholderText))
                {
                    _placeholderText = _resourceInstance.GetString("NetworkNamePlaceholder/Text");
                }
                return _placeholderText;
            }
            set { SetProperty(ref _placeholderText, value); }
        }

        public bool DisplaySecurityError
        {
            get { return _displaySecurityError; }
            set { SetProperty(ref _displaySecurityError, value); }
        }

        public bool DisplayInfoHelpOverlay
        {
            get { return _showHelpInfoOverlay; }
            set { SetProperty(ref _showHelpInfoOverlay, value); }
        }

        public bool Display5GHzError
        {
            get { return _display5GHzError; }
            set { SetProperty(ref _display5GHzError, value); }
        }

        public bool DisplayUserConsentDialog
        {
            get { return _displayUserConsentDialog; }
            set { SetProperty(ref _displayUserConsentDialog, value); }
        }

        public bool DisplayAccessingDialog
        {
            get { return _displayAccessingDialog; }
            set { SetProperty(ref _displayAccessingDialog, value); }
        }

        public bool DisplayAccessErrorDialog
        {
            get { return _displayAccessErrorDialog; }
            set { SetProperty(ref _displayAccessErrorDialog, value); }
        }

        public bool HidePasswordField
        {
            get { return _hidePasswordField; }
            set { SetProperty(ref _hidePasswordField, value); }
        }

        public bool IsPhone { get { return _oobeSetupHelper.IsPhone; } }

        string _accessNetwork;

        /// <summary>
        /// Formats the resource template with the current SSID; while the SSID is empty it returns
        /// the last formatted text, or null if none was ever built, and it raises no change
        /// notification of its own.
        /// </summary>
        public string AccessNetwork
        {
            get
            {
                if (!string.IsNullOrEmpty(ClientNetworkSsid))
                {
                    _accessNetwork = string.Format(_resourceInstance.GetString("AccessNetworkParam"), ClientNetworkSsid);
                }
                return _accessNetwork;
            }
        }

        public bool CanRunDiagnostics
        {
            get { return _canRunDiagnostics; }
            set { SetProperty(ref _canRunDiagnostics, value); }
        }

        private bool _showPopupUI;

        public bool ShowPopupUI
        {
            get { return _showPopupUI; }
            set { SetProperty(ref _showPopupUI, value); }
        }

        /// <summary>
        /// This method handles cancel button click.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        /// <summary>
        /// this method is responsible for Setting the password which was entered by User
        /// </summary>
        public void NextButtonHandler()
        {
            // When setup is exiting nothing changes here and only the log line runs. An empty key
            // is stored as an empty string and accepted without validation; a non-empty key must
            // pass validation against the connected network info or the security error is shown
            // and the page stays.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                DisplaySecurityError = false; // We reset the flag display error
                // Set only once the helper holds an accepted key, and gates the connection-type
                // update and navigation below.
                bool bChange = false;
                if (!String.IsNullOrEmpty(ClientNetworkSecurityKey))
                {
                    //if security key entered by user is passed to OOBE it will not be selecting hidden SSID
                    if (_oobeSetupHelper.SetupUtils.ValidateSecurityKey(_oobeSetupHelper.ConnectedWifiNetworkInfo, ClientNetworkSecurityKey))
                    {
                        _oobeSetupHelper.ConnectedWifiNetworkSecurityKey = ClientNetworkSecurityKey;
                        bChange = true;
                    }
                    else
                    {
                        // error is displayed if DisplaySecurityError == true
                        DisplaySecurityError = true;
                    }
                }
                else
                {
                    _oobeSetupHelper.ConnectedWifiNetworkSecurityKey = string.Empty;
                    bChange = true;
                }

                if (bChange)
                {
                    // A temporary USB connection is kept as is; any other selection becomes Wi-Fi
                    // since the printer will join the network with this key.
                    if (_oobeSetupHelper.ConnectionTypeSelected != ConnectionType.TempUsb)
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
                    // Re-evaluated here so navigation is blocked while the connected network is 5
                    // GHz-only and the printer is known not to support it.
                    Check5GhzError();
                    if (!Display5GHzError)
                    {
                        _oobeSetupHelper.GoToPage(PageId.OobeConnections, _oobeArgs);
                    }
                }
            }

            _logger?.LogInfo(LogLevel.Trace, "OobePrinterNetworkViewModel.NextButtonHandler: ExitOobeSetup=" + _oobeSetupHelper.ExitOobeSetup + " DisplaySecurityError=" + DisplaySecurityError);
        }

        public void InfoButtonHandler()
        {
            DisplayInfoHelpOverlay = true;
        }

        public void InfoDismissHandler()
        {
            DisplayInfoHelpOverlay = false;
        }

        /// <summary>
        /// This method is responsible for changing the network due to user choice.
        /// </summary>
        public void ChangeNetworkButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                if (_oobeSetupHelper.UserSelectedWifi)
                {
                    _oobeSetupHelper.GoToPage(PageId.OobeUsbSowSelectWifiNetwork, _oobeArgs);
                }
                else
                {
                    //We go to the change Network overlay 
                    DisplayChangeNetworkDialog = true;
                }
            }
        }

        /// <summary>
        /// initialize the instance variables.
        /// </summary>
        /// <param name="oobeArgs">OobeExtCommandEventArgs</param>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            // Must run before Initialize and before any property read; throws
            // ArgumentNullException when the arguments or the helper they carry are null.
            if (oobeArgs == null)
                throw new ArgumentNullException(nameof(oobeArgs));

            _oobeArgs = oobeArgs;

            _oobeSetupHelper = oobeArgs.OobeSetupHelper;

            if (_oobeSetupHelper == null)
                throw new ArgumentNullException(nameof(_oobeSetupHelper));

            // Hands the arguments and helper to the base page view model, then copies the session
            // permission from the arguments onto the shared helper.
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public async Task Initialize()
        {
            // Cancel is not hidden and routes to CancelButtonHandler, while forward and back
            // navigation are hidden so the page controls its own flow.
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null /*subtitle*/, PageId.OobeInitialize, false /*isBack*/, false /*isForward*/, null /* eh */, false, true /*hideCancel*/, false /*hideCancelOverlay*/, false /*hideScreenOverlay*/);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);

            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            // Every flag is reset so revisiting the page starts from a clean state; the
            // state-dependent flags are set again below.
            Display5GHzError = false;
            DisplayChangeNetworkDialog = false;
            DisplayInfoHelpOverlay = false;
            HidePasswordField = false;
            DisplayAccessingDialog = false;
            DisplayUserConsentDialog = false;
            DisplayAccessErrorDialog = false;
            ShowBackButton= false;
            ClientNetworkSecurityKey = string.Empty;
            ShowChangePrinter = false;
            ShowChangeNetworkButton = true;

            DisplaySecurityError = false; // error is not displayed by default. NextButtonHandler evaluates is display is needed
            
            CanRunDiagnostics = false;

            // Replaces the false just assigned: the error shows on arrival only when the previous
            // attempt failed with wrong credentials.
            DisplaySecurityError = (_oobeSetupHelper.CurrentState == OobeProgressStates.AwcFailWrongCred);//Dis play only when network behind has failed
            bool setPrinter5GhzSupported = false;

           _logger?.LogInfo(LogLevel.Debug, $"ConnectedWifinetworkInfo:{_oobeSetupHelper.ConnectedWifiNetworkInfo}");
            
            // The Wi-Fi adapter is queried only when no network info is known yet; otherwise the
            // info already held by the helper is reused.
            if (_oobeSetupHelper.ConnectedWifiNetworkInfo == null)
                await GetNewSsid();

            // The printer is asked only for a temporary USB connection with a known device and a
            // network that is 5 GHz without being dual-band. Its answer is stored on the helper,
            // where Check5GhzError reads it when PrinterInfo is null; for example, a reply of
            // false makes Check5GhzError show the 5 GHz error.
            if ((_oobeSetupHelper.CurrentDevice != null) && (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb) && (_oobeSetupHelper.ConnectedWifiNetworkInfo != null))
            {
                if ((_oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported && !_oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork))
                {
                    await _deviceManager.DeviceOperationService.GetPrinter5GhzSupport(_oobeSetupHelper.CurrentDevice, (value) => { setPrinter5GhzSupported = value; });
                    _oobeSetupHelper.PrinterSupports5GhzNetwork = setPrinter5GhzSupported;
                }
            }
            Check5GhzError();

            // True only for open networks; when no network info exists the comparison is false, so
            // the password field stays visible.
            HidePasswordField = (_oobeSetupHelper.ConnectedWifiNetworkInfo?.EncryptionType == WifiEncryptionType.Open);

            _logger?.LogInfo(LogLevel.Debug, $"ConnectedWifi EncryptionType:{_oobeSetupHelper.ConnectedWifiNetworkInfo?.EncryptionType} HidePasswordField:{HidePasswordField}");

            // Reads the state left by the previous page before it is overwritten below, so a
            // second Initialize run sees NetwPassword and none of these branches apply.
            if (_oobeSetupHelper.CurrentState == OobeProgressStates.AwcFailWrongCred)
            {
                DisplaySecurityError = true;
                _logger?.LogInfo(LogLevel.Debug, "Coming to NetworkPage with AwcFailureWrongCred");
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.ForceWifi)
            {
                ShowBackButton = true;
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.BeacMultiple)
            {
                ShowChangePrinter = true;
            }

            // set the current state to NetwPassword, even if its already set
            _oobeSetupHelper.CurrentState = OobeProgressStates.NetwPassword;

            // Diagnostics are optional on the helper; CanRunDiagnostics stays false when they are
            // absent or report they cannot run.
            if (_oobeSetupHelper.Diagnostics != null)
            {
                if (_oobeSetupHelper.Diagnostics.CanRunDiagnostics())
                {
                    CanRunDiagnostics = true;
                }
            }

            // The consent dialog, which leads to YesConsentHandler, appears only when a password
            // is needed and diagnostics can run.
            if (!HidePasswordField && CanRunDiagnostics)
            {
                DisplayUserConsentDialog = true;
            }
        }

        /// <summary>
        /// This method handles the network support in printer
        /// </summary>
        /// <param name="bDismissChangeNetworkDialog"></param>
        /// <param name="bDismiss5GHzDialog"></param>
        public async void ChangeNetworkDialogDoneHandler(bool bDismissChangeNetworkDialog, bool bDismiss5GHzDialog)
        {
            if (bDismissChangeNetworkDialog)
                DisplayChangeNetworkDialog = false;
            if (bDismiss5GHzDialog)
                Display5GHzError = false;

            string oldSsid = _oobeSetupHelper.ConnectedSsid;
            _oobeSetupHelper.ConnectedSsid = string.Empty;
            await GetNewSsid();
            if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
            {
                // try one more time
                await GetNewSsid();
            }
            if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
            {
                _oobeSetupHelper.ConnectedSsid = oldSsid;
            }

            // The network info may still be the earlier one when no new network was found, in
            // which case the password field keeps matching that network.
            if (_oobeSetupHelper.ConnectedWifiNetworkInfo != null)
            {
                HidePasswordField = (_oobeSetupHelper.ConnectedWifiNetworkInfo.EncryptionType == WifiEncryptionType.Open);
            }

            DisplayChangeNetworkDialog = false;
            // Raised explicitly because ClientNetworkSsid reads straight from the helper and its
            // setter is not used here.
            OnPropertyChanged(nameof(ClientNetworkSsid));
        }

        /// <summary>
        /// This method helps in redirecting to the choose connection page depending on the user selection.
        /// </summary>
        public void ChangeConnectionButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                // Puts the current helper back on the arguments before navigating so the
                // choose-connection page receives the same shared helper.
                _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
                _oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
            }
        }

        public void ChangePrinterButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeSelectBeaconingPrinter, _oobeArgs);
            }
        }

        public async void YesConsentHandler()
        {
            // Reached from the consent dialog, which Initialize shows only when diagnostics exist
            // and can run. The accessing dialog stays up while the passphrase is fetched; a
            // successful result becomes the security key and goes through NextButtonHandler's
            // validation and navigation, while a null or unsuccessful response shows the access
            // error dialog.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                DisplayUserConsentDialog = false;
                DisplayAccessingDialog = true;
                WifiPassphraseResponse wifiPassPhraseResponse = await _oobeSetupHelper.Diagnostics.GetWirelessPassPhrase();

                if ((wifiPassPhraseResponse != null) && (wifiPassPhraseResponse.result == WirelessPassphraseStatus.Success))
                {
                    DisplayAccessingDialog = false;
                    ClientNetworkSecurityKey = wifiPassPhraseResponse.passphrase;
                    NextButtonHandler();
                }
                else
                {
                    DisplayAccessingDialog = false;
                    DisplayAccessErrorDialog = true;
                }
            }
        }

        public void NoConsentHandler()
        {
            DisplayUserConsentDialog = false;
        }

        public void DismissErrorHandler()
        {
            DisplayAccessErrorDialog = false;
        }
        #region Private Methods
        /// <summary>
        /// Sets the SSID Name of the Home network (except beaconing network) and its network info
        /// </summary>
        private async Task GetNewSsid()
        {
            // get the information about the available networks
            var networkInfos = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();

            if (networkInfos.Count > 0)
            {
                _logger?.LogInfo(LogLevel.Debug, $"GetNewSsid ConnectedWifinetworkInfo:{_oobeSetupHelper.ConnectedWifiNetworkInfo}");
                // The count is logged only when at least one connected profile came back.
                _logger.LogInfo(LogLevel.Debug, "ChangeNetworkDialogDoneHandler GetConnectedProfiles : returned " + networkInfos.Count);
                // Stops at the first match, so a later profile never overrides an earlier
                // qualifying one.
                foreach (var networkInfo in networkInfos) // find the first non beaconing network and set that as connected SSID
                {
                    if ((networkInfo.IsWifi) && (!HPSystemUtilities_Base.IsBeaconNetwork(networkInfo.Ssid)))
                    {
                        _logger?.LogInfo(LogLevel.Debug, "GetNewSsid IsBeaconNetwork:" + networkInfo.Ssid);
                        _oobeSetupHelper.ConnectedSsid = networkInfo.Ssid;
                        _oobeSetupHelper.MappedEncryptionType = networkInfo.EncryptionType;
                        break;
                    }
                }
            }

            // We check for the connected SSID name
            if (!string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
            {
                _logger?.LogInfo(LogLevel.Debug, "GetNewSsid ConnectedSsid:" + _oobeSetupHelper.ConnectedSsid);
                //Get the Networks matching the corresponding ssid       
                var networkInfo = await _oobeSetupHelper.WifiAdapter.GetAvailableNetworksAsync(_oobeSetupHelper.ConnectedSsid, true);
                if (networkInfo != null && networkInfo.Count > 0) // network is available , set the clientnetworkinfo for viewmodel binding
                {
                    foreach (var networkInfoitem in networkInfo)
                    {
                        if (networkInfoitem.IsCurrentWifiNetwork)
                        {
                            _logger?.LogInfo(LogLevel.Debug, $"GetNewSsid IsCurrentWifiNetwork:{networkInfoitem.IsCurrentWifiNetwork}");
                            // A current-network entry replaces the stored info when there is none
                            // or its SSID differs; for the same SSID the stored info is kept.
                            if ((_oobeSetupHelper.ConnectedWifiNetworkInfo == null) ||
                                 _oobeSetupHelper.ConnectedWifiNetworkInfo.SSID != networkInfoitem.SSID)
                            {
                                _oobeSetupHelper.ConnectedWifiNetworkInfo = networkInfoitem;
                                _logger?.LogInfo(LogLevel.Debug, $"GetNewSsid ConnectedWifiNetworkInfo Not Null:{_oobeSetupHelper.ConnectedWifiNetworkInfo}");
                            }
                            else if (_oobeSetupHelper.ConnectedWifiNetworkInfo.SSID == networkInfoitem.SSID && _oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported != networkInfoitem.Is5GhzSupported)
                            {
                                _oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork = true;
                                _logger?.LogInfo(LogLevel.Debug, "DualBand is True", true);
                                return;
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Does nothing when no network info is known, leaving the flag as it was. Otherwise the
        /// flag is cleared and set again only for a 5 GHz-only network (5 GHz and not dual-band)
        /// that the printer cannot use: judged from discovery data when PrinterInfo is present,
        /// else from the USB query result stored on the helper for a temporary USB connection.
        /// </summary>
        private void Check5GhzError()
        {
            if (_oobeSetupHelper.ConnectedWifiNetworkInfo != null)
            {
                Display5GHzError = false;
                if (_oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported && !_oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork)
                {
                    if ((_oobeSetupHelper.PrinterInfo != null && _oobeSetupHelper.PrinterInfo.Discovery.WiFi.Is5GhzSupported == false) ||
                        (_oobeSetupHelper.PrinterInfo == null && (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb) &&
                        (_oobeSetupHelper.PrinterSupports5GhzNetwork == false)))
                    {
                        Display5GHzError = true;
                        _logger?.LogInfo(LogLevel.Debug, "Showing 5GHz error message: Display5GHzErrorFlag=" + Display5GHzError +
                            " DualBand=" + _oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork);
                    }
                    else if (_oobeSetupHelper.PrinterInfo != null)
                    {
                        _logger?.LogInfo(LogLevel.Debug, "Not Showing 5GHz error message: Display5GHzErrorFlag=" + Display5GHzError +
                            " PrinterInfo.Is5GhzSupported=" + _oobeSetupHelper.PrinterInfo.Discovery.WiFi.Is5GhzSupported + " PrinterSupports5GhzNetwork=" + _oobeSetupHelper.PrinterSupports5GhzNetwork);
                    }
                    else
                    {
                        _logger?.LogInfo(LogLevel.Debug, "Not Showing 5GHz error message: Display5GHzErrorFlag=" + Display5GHzError +
                            " _oobeSetupHelper.PrinterInfo= null" + " PrinterSupports5GhzNetwork=" + _oobeSetupHelper.PrinterSupports5GhzNetwork);
                    }
                }
                else
                {
                    _logger?.LogInfo(LogLevel.Debug, "Not Showing 5GHz error message: Display5GHzErrorFlag=" + Display5GHzError +
                         " ConnectedWifiNetworkInfo.Is5GhzSupported=" + _oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported +
                         " DualBand=" + _oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork);
                }

            }
        }
        #endregion
    }
}
