/*
 * Drives the first, waiting page of the out-of-box printer setup: it reads the launch arguments,
 * picks a setup state, probes the PC's network and nearby printers, and moves the shared setup
 * helper on to the next page. FirstTimeInit must run before Initialize, because it stores the
 * arguments, the helper and the resource strings that every later step reads. Initialize chooses a
 * state, finds the connected Wi-Fi network, and branches to a beaconing-printer search, ordinary
 * printer discovery, or the handlers for a device chosen in the picker. Results are written onto
 * the shared helper object so later pages can read them. Every page change is dispatched through
 * ExecuteOnUiThread, and most of them clear WaitingForData first.
 */
using System;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Definitions;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.SetupUtils.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IPSettings = IXVEVO.Jarvis.DeviceSvcs.Definitions.IPSettings;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Page view model for the initialize step; ShowCancelConfirmation, UpdateAssociatedStatus and
    /// the IsDeviceConnected flags it sets come from CancelPageViewModel.
    /// </summary>
    public class OobeInitializeViewModel : CancelPageViewModel
    {
        #region variables

        /// <summary>
        /// Required; it is handed to the helper together with its DeviceWatcher, and its
        /// DeviceOperationService answers the IP-settings query in CheckUsbOnlyDevice.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private IResourceInstance _resourceInstance;
        private bool _waitingForData;
        /// <summary>
        /// Shared helper taken from the launch arguments in FirstTimeInit; it stays null until
        /// then, and every state decided on this page is written onto it for later pages.
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;
        private readonly ILogHelper _logger;
        private readonly IDeveloperSettings _devSettings;
        /// <summary>
        /// Launch arguments kept from FirstTimeInit and passed on with every GoToPage and GoHome
        /// call.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;
        /// <summary>
        /// Created on the first FindDiscoveredPrinters call, then cleared and refilled on each
        /// later call, so it only ever holds the latest discovery.
        /// </summary>
        private List<SmartAppDeviceDataContract> _deviceList = null;
        private string _initializingText;

        #endregion

        #region constructors

        /// <summary>
        /// Each dependency is checked in turn, so a null logger is reported before a null device
        /// manager even when both are missing.
        /// </summary>
        public OobeInitializeViewModel(IDeviceManager deviceManager, IDeveloperSettings devSettings, ILogHelper logger) : base(PageId.OobeInitialize)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            _logger = logger;

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;

            if (devSettings == null)
            {
                throw new ArgumentNullException(nameof(devSettings));
            }
            _devSettings = devSettings;
        }

        #endregion

        #region properties

        /// <summary>
        /// Raised by Initialize before probing and lowered just before most page changes, so the
        /// view can show progress while the search runs.
        /// </summary>
        public bool WaitingForData
        {
            get => _waitingForData;
            set => SetProperty(ref _waitingForData, value);
        }

        /// <summary>
        /// Status text shown while waiting; Initialize and the USB handler swap it between
        /// localized resource strings as the search moves on.
        /// </summary>
        public string InitializingText
        {
            get => _initializingText;
            set => SetProperty(ref _initializingText, value);
        }

        #endregion

        #region initialization

        /// <summary>
        /// Must be called before Initialize. It stores the arguments, adopts their helper, wires
        /// the logger, device manager and watcher into the helper, and sets the title bar. It
        /// throws ArgumentNullException for null arguments or a null helper before any helper
        /// property is written.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            _logger.LogEnter(nameof(OobeInitializeViewModel) + "::" + nameof(FirstTimeInit));

            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = _oobeArgs.OobeSetupHelper; // carry on helper content to other OOBE pages
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }
            _oobeSetupHelper.Logger = _logger;

            // Clears the base class's connection flags before a new setup run.
            IsDeviceConnected = false;
            IsDeviceConnectedAndAssociated = false;
            IsManualInstallNeeded = false;

            //this is the object that has all the helper methods
            //i will need it in my pages lets save it in a global variable
            HelperObject = _oobeSetupHelper;

            //load a resource file
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

            if (_deviceManager != null)
            {
                _oobeSetupHelper.DeviceManager = _deviceManager;
                if (_deviceManager != null)
                    _oobeSetupHelper.DeviceWatcher = _deviceManager.DeviceWatcher;
            }

            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            // Copied again in both picker branches of Initialize, so the helper always holds the
            // value from the current arguments.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
            ShowCancelConfirmation = false;

            // An empty model leaves the helper's existing MatchModel untouched.
            if (!string.IsNullOrEmpty(_oobeArgs.OobeSetupModel))
                _oobeSetupHelper.MatchModel = _oobeArgs.OobeSetupModel;
            // LaunchContext is likewise only overwritten by a non-empty value; an empty one is
            // just logged as an error.
            if (!string.IsNullOrEmpty(_oobeArgs.LaunchFrom))
            {
                _oobeSetupHelper.LaunchContext = _oobeArgs.LaunchFrom;
            }
            else
            {
                _logger?.LogError("jdoe _oobeSetupHelper.LaunchContext : UNKNOWN");
            }

            // The three user-onboarding launch sources get an empty title; every other source,
            // including an empty LaunchFrom, gets the localized setup title.
            if (_oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingLaunch.ToString()
                || _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingTile.ToString()
                || _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingPerson.ToString()
                )
            {
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(string.Empty, PageId.OobeInitialize, false, false, null);
            }
            else
            {
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(_resourceInstance.GetString("OobeSetup"), PageId.OobeInitialize, false, false, null);
            }

            _logger.LogExit(nameof(OobeInitializeViewModel) + "::" + nameof(FirstTimeInit));
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the cancel confirmation is raised only
        /// after the base class's UpdateAssociatedStatus has finished.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Runs the search for this page and requires FirstTimeInit first, since it dereferences
        /// the stored helper, arguments and resources. When the helper's ExitOobeSetup is set, it
        /// only clears WaitingForData and returns without navigating.
        /// </summary>
        public async Task Initialize()
        {
            _logger.LogEnter(nameof(OobeInitializeViewModel) + "::" + nameof(Initialize));
            InitializingText = string.Empty;

            WaitingForData = false;
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                WaitingForData = true;
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null);
                _oobeSetupHelper.ShellTitleBar.HideNavigation(true);// navigation bar header NEEDED
                _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true); // back-button of titlebar NEEDED

                ShowCancelConfirmation = false;

                InitializingText = _resourceInstance.GetString("Initializing_v2/Text");

                // The device watcher is started before any branch, including the user-onboarding
                // shortcut that returns right after.
                _oobeSetupHelper.StartDeviceWatcher();

                // User-onboarding launches skip all network probing: the onboarding type and id
                // are copied to the helper and the flow jumps straight to the user onboarding
                // page.
                if (_oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingLaunch.ToString()
                    || _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingTile.ToString()
                    || _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingPerson.ToString()
                    )
                {
                    _oobeSetupHelper.CurrentState = OobeProgressStates.User;
                    _oobeSetupHelper.userOnboardingType = _oobeArgs.onBoardingType; //SmartForward, SmartAlert
                    _oobeSetupHelper.AlpacaGuid = _oobeArgs.AlpacaId;
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                   {
                       WaitingForData = false;
                       _oobeSetupHelper.GoToPage(PageId.OobeUserOnboarding, _oobeArgs);
                   });
                    return;
                }

                // The starting state is chosen in priority order: a picked device beats a picked
                // beaconing device, which beats a repeat beaconing search; a full search (Init1)
                // starts only when none applies. The OnlyEthernetFound and NoNetwFound branches
                // keep the state the helper already holds.
                if (_oobeArgs.DevicePicked != null)
                {
                    _oobeSetupHelper.CurrentState = OobeProgressStates.DiscFromPicker;
                    _oobeSetupHelper.CurrentDevice = _oobeArgs.DevicePicked;
                    _oobeSetupHelper.IsDevicePicked = true;
                    _oobeSetupHelper.NumberOfOobeFlowEntries = _oobeArgs.DevicePicked.OobeFlowEntries + 1; // +1 because this is function is called also from other classes where during back navigation we reach to end
                    _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
                }
                else if (_oobeArgs.BeaconingDevicePicked != null)
                {
                    _oobeSetupHelper.CurrentState = OobeProgressStates.BeacFromPicker;
                    _oobeSetupHelper.PrinterInfo = _oobeArgs.BeaconingDevicePicked;
                    _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
                }
                else if (_oobeSetupHelper.BeaconingSearchDone > 0)
                {   //back navigation from OobeTurnPrinterOn
                    // A repeat search moves to Init2 unless the helper is in BeacPrnNotListed or
                    // DiscNoOnline; those states are kept, and BeacPrnNotListed later makes
                    // HandleBeaconingList count only newly found printers.
                    if (_oobeSetupHelper.CurrentState != OobeProgressStates.BeacPrnNotListed && _oobeSetupHelper.CurrentState != OobeProgressStates.DiscNoOnline)
                    {
                        _oobeSetupHelper.CurrentState = OobeProgressStates.Init2;
                    }
                    InitializingText = _resourceInstance.GetString("SearchForPrinters/Text");
                }
                else if (_oobeSetupHelper.CurrentState == OobeProgressStates.OnlyEthernetFound)
                {   //back navigation from OobeChooseConnection
                    _oobeSetupHelper.CurrentState = OobeProgressStates.OnlyEthernetFound;
                    InitializingText = _resourceInstance.GetString("SearchForPrinters/Text");
                }
                else if (_oobeSetupHelper.CurrentState == OobeProgressStates.NoNetwFound)
                {
                    // We are in cancel OOBE from Step1 screen => No network found,
                    // possible  reason: connections data is corrupted...
                    _oobeSetupHelper.CurrentState = OobeProgressStates.NoNetwFound;
                }
                else
                {
                    //Do full search
                    _oobeSetupHelper.CurrentState = OobeProgressStates.Init1;
                }

                // saveOldBeaconingPrinters holds the previous beaconing results for the comparison
                // in HandleBeaconingList; beaconingPrinters starts as an empty list rather than
                // null.
                List<SmartAppDeviceDataContract> saveOldBeaconingPrinters = null;
                var beaconingPrinters = new List<SmartAppDeviceDataContract>();

                // All probing below needs the Wi-Fi adapter. The first connected profile that is
                // Wi-Fi and not a beacon network supplies the PC's SSID and encryption type; later
                // profiles are ignored.
                if (_oobeSetupHelper.WifiAdapter != null)
                {
                    var connectedList = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();
                    if (connectedList != null && connectedList.Count > 0)
                    {
                        _logger.LogInfo(LogLevel.Info, $"GetConnectedProfiles : returned {connectedList.Count}");
                        foreach (INetworkInfo profile in connectedList)
                        {
                            if (profile.IsWifi && !HPSystemUtilities_Base.IsBeaconNetwork(profile.Ssid))
                            {
                                _oobeSetupHelper.ConnectedSsid = profile.Ssid;
                                _oobeSetupHelper.MappedEncryptionType = profile.EncryptionType;
                                break;
                            }
                        }
                    }
                    _logger.LogInfo($"GetWifiConnectedSSID : local wifi is {_oobeSetupHelper.ConnectedSsid}");
                    // With an SSID the Wi-Fi search runs; without one, the else-if chain after
                    // this block handles the no-network, Ethernet and picker cases.
                    if (!string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
                    {
                        // The WiFiAP discovery results are searched for entries whose SSID matches
                        // the PC's network, compared case-insensitively through ToLower.
                        beaconingPrinters = await _oobeSetupHelper.SetupUtils.DiscoverPrinters(new List<Guid> { DeviceProviderId.WiFiAP });
                        if (beaconingPrinters?.Count > 0)
                        {
                            foreach (var printer in beaconingPrinters)
                            {
                                if (printer.Discovery.WiFi != null)
                                {
                                    _logger?.LogInfo($"Network SSID : {printer.Discovery.WiFi.Ssid} Is5GhzSupported:{printer.Discovery.WiFi.Is5GhzSupported} encryption:{printer.Discovery.WiFi.Info?.EncryptionType}");
                                    // The first matching entry becomes ConnectedWifiNetworkInfo,
                                    // and a later match whose Is5GhzSupported differs marks it
                                    // dual band and stops the scan. For example, a matching entry
                                    // with false followed by one with true stores the first and
                                    // flags dual band on the second. If ConnectedWifiNetworkInfo
                                    // was already set, even the first match is compared against
                                    // it.
                                    if (printer.Discovery.WiFi.Ssid?.ToLower() == _oobeSetupHelper.ConnectedSsid.ToLower())
                                    {
                                        if (_oobeSetupHelper.ConnectedWifiNetworkInfo == null)
                                        {
                                            _oobeSetupHelper.ConnectedWifiNetworkInfo = printer.Discovery.WiFi.Info;
                                        }
                                        else
                                        {
                                            if (_oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported != printer.Discovery.WiFi.Is5GhzSupported)
                                            {
                                                _oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork = true;
                                                _logger?.LogInfo("DualBand is True");
                                                break; //don't have to do more, we already have the needed info
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Picker devices are routed by connection: USB first, then any device with
                        // an IP address; a picked device with neither sends the user home and ends
                        // Initialize.
                        if (_oobeSetupHelper.CurrentState == OobeProgressStates.DiscFromPicker && _oobeSetupHelper.CurrentDevice != null)
                        {
                            if (_oobeSetupHelper.CurrentDevice.IsUsbConnected)
                            {
                                await HandleDiscoveredFromPickerUSBDevice();
                            }
                            else if (!string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.IpAddress))
                            {
                                await HandleDiscoveredFromPickerNetworkDevice();
                            }
                            else
                            {
                                await AsyncUiContext.Default.ExecuteOnUiThread(() => { _oobeSetupHelper.GoHome(_oobeArgs) ;});
                                return;
                            }
                        }
                        else if (_oobeSetupHelper.CurrentState == OobeProgressStates.BeacFromPicker)
                        {
                            // The scan results are discarded and replaced by the single printer
                            // from the picker. HandleBeaconingList then runs in state
                            // BeacFromPicker with no old list, sees exactly one entry and opens
                            // the printer-found page.
                            if (beaconingPrinters == null)
                            {
                                beaconingPrinters = new List<SmartAppDeviceDataContract>();
                            }
                            beaconingPrinters.Clear();
                            beaconingPrinters.Add(_oobeSetupHelper.PrinterInfo);
                            _oobeSetupHelper.WifiNetworksList = beaconingPrinters;
                            await HandleBeaconingList(beaconingPrinters);
                        }
                        else if (!_oobeSetupHelper.StartingFromDevicePicker(_oobeArgs.LaunchFrom, _oobeSetupHelper.JustChangedToWifiNetwork))
                        {
                            // The counter rises before each search. A first empty search leaves it
                            // at 1 and sends the user to the turn-printer-on page; the next
                            // Initialize sees a count above zero, and a second empty search makes
                            // it 2 and falls back to ordinary discovery.
                            _oobeSetupHelper.BeaconingSearchDone++;
                            if (_oobeSetupHelper.WifiNetworksList?.Count > 0)
                            {
                                // The previous list is kept only when it is non-empty, so a later
                                // comparison can show just the printers that were not there
                                // before.
                                saveOldBeaconingPrinters = _oobeSetupHelper.WifiNetworksList;
                            }

                            _oobeSetupHelper.WifiNetworksList = await _oobeSetupHelper.SetupUtils.FindBeaconingPrinters(_oobeSetupHelper.ConnectedSsid);
                            try
                            {
                                // BLE printers are added to the same list after the Wi-Fi search.
                                // The BLE call is the left operand, so it runs on every pass.
                                // Outside BLE-only mode the condition is true after one pass; in
                                // BLE-only mode the search repeats until it reports success. A
                                // NotSupportedException ends the loop and is only logged.
                                var firstLoop = false;
                                while (!firstLoop)
                                {
                                    firstLoop = await _oobeSetupHelper.SetupUtils.FindBeaconingBlePrinters(_oobeSetupHelper.WifiNetworksList) || !_devSettings.IsAwcByBleOnlyMode;
                                }
                            }
                            catch (NotSupportedException ex)
                            {
                                _logger?.LogException("BLE not supported", ex);
                            }
                            if (_oobeSetupHelper.WifiNetworksList == null || _oobeSetupHelper.WifiNetworksList.Count <= 0)
                            {
                                _logger?.LogInfo($"call time # {_oobeSetupHelper.BeaconingSearchDone} : 0 beaconing printers found");
                                if (_oobeSetupHelper.BeaconingSearchDone == 1) // don't forward until a second search has been done
                                {
                                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                    {
                                        WaitingForData = false;
                                        _oobeSetupHelper.GoToPage(PageId.OobeTurnPrinterOn, _oobeArgs);
                                    });
                                }
                                else
                                {
                                    await FindDiscoveredPrinters();
                                }
                            }
                            else
                            {
                                await HandleBeaconingList(_oobeSetupHelper.WifiNetworksList, saveOldBeaconingPrinters);
                            }
                        }
                        else
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                WaitingForData = false;
                                _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
                                _oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
                            });
                        }
                    }
                    else if (connectedList == null || connectedList.Count == 0)
                    {
                        // Reached when no Wi-Fi SSID was found; with no connected profile at all,
                        // the no-network page is shown.
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            WaitingForData = false;
                            _oobeSetupHelper.GoToPage(PageId.OobeNoNetwork, _oobeArgs);
                        });
                    }
                    else if (_oobeSetupHelper.CurrentState != OobeProgressStates.OnlyEthernetFound && _oobeSetupHelper.CurrentState != OobeProgressStates.DiscFromPicker)
                    {
                        // Connected profiles exist but none gave a usable SSID; unless the state
                        // is OnlyEthernetFound or DiscFromPicker, the Ethernet page is shown.
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            WaitingForData = false;
                            _oobeSetupHelper.GoToPage(PageId.OobeEthernet, _oobeArgs);
                        });
                    }
                    else if (_oobeSetupHelper.CurrentState == OobeProgressStates.DiscFromPicker)
                    {
                        // A picked device goes to the network handler only when it is network
                        // connected; anything else, including a null device, goes to the USB
                        // handler, which does nothing when the device is null.
                        if (_oobeSetupHelper.CurrentDevice != null && _oobeSetupHelper.CurrentDevice.IsNetworkConnected)
                        {
                            await HandleDiscoveredFromPickerNetworkDevice();
                        }
                        else
                        {
                            await HandleDiscoveredFromPickerUSBDevice();
                        }
                    }
                    else
                    {
                        // Only the OnlyEthernetFound state reaches this point, so ordinary
                        // discovery runs without a beaconing search.
                        await FindDiscoveredPrinters();
                    }
                }
            }
            _logger.LogExit(nameof(OobeInitializeViewModel) + "::" + nameof(Initialize));
        }

        /// <summary>
        /// Chooses the next page from the beaconing results. Entries are always taken from the
        /// helper's WifiNetworksList, which both callers set to the list they pass; currentList
        /// itself is only checked for null and size. Zero entries fall back to ordinary discovery,
        /// one opens the printer-found page, and more open the selection page.
        /// </summary>
        private async Task HandleBeaconingList(List<SmartAppDeviceDataContract> currentList, List<SmartAppDeviceDataContract> oldBeaconingPrinters = null)
        {
            _logger.LogInfo(LogLevel.Info, $"HandleBeaconingList [{_oobeSetupHelper.CurrentState}]: currentList has {currentList?.Count} items and old one has {oldBeaconingPrinters?.Count}");
            var newList = new List<SmartAppDeviceDataContract>();
            // In BeacPrnNotListed only printers missing from the old list count, compared with
            // List.Contains. Example: old {A, B} and new {A, B, C} give {C}, which opens the
            // printer-found page for C. With an old list and an empty new one, neither branch adds
            // anything and discovery runs instead.
            if (_oobeSetupHelper.CurrentState == OobeProgressStates.BeacPrnNotListed)
            {
                if (oldBeaconingPrinters != null && currentList != null && currentList.Count > 0)
                {
                    newList.AddRange(_oobeSetupHelper.WifiNetworksList.Where(printer => !oldBeaconingPrinters.Contains(printer)));
                }
                else if (oldBeaconingPrinters == null || oldBeaconingPrinters.Count <= 0)
                {
                    newList.AddRange(_oobeSetupHelper.WifiNetworksList);
                }
            }
            else
            {
                newList.AddRange(_oobeSetupHelper.WifiNetworksList);
            }

            _logger.LogInfo(LogLevel.Info, $"newList contains {newList.Count}");
            if (newList.Count <= 0)
            {
                await FindDiscoveredPrinters();
            }
            else if (newList.Count == 1)
            {
                // The display name is the SSID without its first 12 characters; a prefix is added
                // unless the name already starts with one of the two accepted prefixes.
                string printerName = newList[0].Discovery.WiFi.Ssid.Substring(12);
                _oobeSetupHelper.NetworkPrinterDisplayName = printerName;
                // Printer name is sometimes not containing IXVEVO at the beginning of the name
                if (!printerName.StartsWith("IXVEVO ", StringComparison.Ordinal) && !printerName.StartsWith("Velvito", StringComparison.Ordinal))
                {
                    _oobeSetupHelper.NetworkPrinterDisplayName = "IXVEVO " + printerName;
                }
                // PrinterInfo is set before navigating so the printer-found page reads this entry.
                _oobeSetupHelper.PrinterInfo = newList[0];
                // Go go next screen => one beaconing printer found...
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    WaitingForData = false;
                    _oobeSetupHelper.GoToPage(PageId.OobePrinterFound, _oobeArgs);
                });
            }
            else
            {
                // multiple beaconing printers...
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    WaitingForData = false;
                    _oobeSetupHelper.GoToPage(PageId.OobeSelectBeaconingPrinter, _oobeArgs);
                });
            }
        }

        /// <summary>
        /// Runs DiscoverPrinters with no provider list and picks the connection chooser when
        /// nothing is found, the select page for several printers or for one that fails
        /// VerifyConnection, and the discovered-printer page for exactly one that verifies online.
        /// The helper's DiscoveredPrinters is cleared first so results from an earlier call never
        /// mix in.
        /// </summary>
        private async Task FindDiscoveredPrinters()
        {
            _logger.LogEnter(nameof(FindDiscoveredPrinters));
            _oobeSetupHelper.DiscoveredPrinters.Clear();
            if (_deviceList == null)
            {
                _deviceList = new List<SmartAppDeviceDataContract>();
            }
            else
            {
                _deviceList.Clear();
            }
            // A null result is treated the same as an empty one.
            var devices = await _oobeSetupHelper.SetupUtils.DiscoverPrinters();
            if (devices != null)
            {
                _deviceList.AddRange(devices);
            }
            if (_deviceList.Count <= 0)
            {
                _logger.LogInfo($"FindDiscoveredPrinters _deviceList.Count = 0");
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    WaitingForData = false;
                    _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
                    _oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
                });
            }
            else
            {
                _oobeSetupHelper.DiscoveredPrinters.AddRange(_deviceList);
                _logger.LogInfo(LogLevel.Info, $"FindDiscoveredPrinters _deviceList.Count = {_oobeSetupHelper.DiscoveredPrinters.Count}");

                // Check if only one and is already bound
                bool showSelect = false;
                // A single printer skips the selection page only if VerifyConnection finds it
                // online; one printer that fails the check still goes to the select page.
                if (_oobeSetupHelper.DiscoveredPrinters.Count == 1)
                {
                    if (!await VerifyConnection(_oobeSetupHelper.DiscoveredPrinters[0]))
                    {
                        showSelect = true;
                    }
                }
                else
                {
                    showSelect = true;
                }

                if (showSelect)
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.GoToPage(PageId.OobeSelectDiscoveredPrinter, _oobeArgs);
                    });
                }
                else
                {
                    var discoveredPrinter = _oobeSetupHelper.DiscoveredPrinters[0];
                    // Records how the verified printer is connected. A network printer with an IP
                    // becomes Ethernet or Wi-Fi according to CheckIfPrinterIsOnEthernet, and
                    // Ethernet clears the SSID. A printer that is not network connected becomes
                    // USB, marked NotWinUsb when it has no USB connection. A network printer with
                    // a blank IP sets neither and still goes to the found page.
                    if (discoveredPrinter.IsNetworkConnected && !string.IsNullOrWhiteSpace(discoveredPrinter.IpAddress))
                    {
                        if (await _oobeSetupHelper.CheckIfPrinterIsOnEthernet(discoveredPrinter))
                        {
                            _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
                            _oobeSetupHelper.ConnectedSsid = string.Empty;
                            _oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedEthernet;
                        }
                        else
                        {
                            _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
                            _oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedWifi;
                        }
                    }
                    else if (!discoveredPrinter.IsNetworkConnected)
                    {
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
                        if (!discoveredPrinter.IsUsbConnected)
                        {
                            _oobeSetupHelper.PrinterConnection = PrinterConnectionType.NotWinUsb;
                        }
                        else
                        {
                            _oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedUsb;
                        }
                    }
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                   {
                       WaitingForData = false;
                       _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                   });
                }
            }
            _logger.LogExit(nameof(FindDiscoveredPrinters));
        }

        /// <summary>
        /// Refreshes the online flag on the discovery entry that matches the printer's connection,
        /// network or USB, and returns the printer's IsOnline read afterwards. It changes the
        /// contract passed in, which is the entry held in DiscoveredPrinters.
        /// </summary>
        private async Task<bool> VerifyConnection(SmartAppDeviceDataContract discoveredPrinter)
        {
            if (discoveredPrinter.IsNetworkConnected)
            {
                discoveredPrinter.Discovery.Network.IsOnline =
                    await DeviceDataContractExtensions.VerifyNetworkConnection(_oobeSetupHelper.ConnectionHelper, discoveredPrinter, false);
            }
            else
            {
                discoveredPrinter.Discovery.Usb.IsOnline =
                    await DeviceDataContractExtensions.VerifyUsbConnection(_oobeSetupHelper.ConnectionHelper, discoveredPrinter);
            }

            return discoveredPrinter.IsOnline;
        }

        /// <summary>
        /// Handles a picked network device. Only an online, network-connected device with a
        /// non-blank IP continues: its connection type is recorded and association is checked and
        /// saved. Office mode then goes home as OwsCmplt; otherwise an internet check chooses
        /// between the OWS start page and going home as OwsFailNoInternet. Any other device goes
        /// home as OwsFailNoInternet, and nothing happens when ExitOobeSetup is set or there is no
        /// current device.
        /// </summary>
        private async Task HandleDiscoveredFromPickerNetworkDevice()
        {
            _logger?.LogEnter($"OOBE HandleDiscoveredFromPickerNetworkDevice devicePickerDevice = {_oobeSetupHelper.CurrentDevice?.DisplayName} connectionType={_oobeSetupHelper.ConnectionTypeSelected}");

            if (!_oobeSetupHelper.ExitOobeSetup && _oobeSetupHelper.CurrentDevice != null)
            {
                // The IP address and DiscoveredPrinterInfo are copied before the online checks, so
                // they are set even when the device fails them.
                _oobeSetupHelper.PrinterIpAddress = _oobeSetupHelper.CurrentDevice.IpAddress;
                _oobeSetupHelper.DiscoveredPrinterInfo = _oobeSetupHelper.CurrentDevice;

                if (_oobeSetupHelper.CurrentDevice.IsOnline && _oobeSetupHelper.CurrentDevice.IsNetworkConnected && !string.IsNullOrWhiteSpace(_oobeSetupHelper.PrinterIpAddress))
                {
                    if (await _oobeSetupHelper.CheckIfPrinterIsOnEthernet(_oobeSetupHelper.CurrentDevice))
                    {
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
                        _oobeSetupHelper.ConnectedSsid = string.Empty;
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedEthernet;
                    }
                    else
                    {
                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedWifi;
                    }

                    // Runs once for both the office-mode and the normal path, after the connection
                    // type has been recorded.
                    await _oobeSetupHelper.CheckAssociatednessSaveDevice();

                    if (_devSettings.IsOfficeModeOn)
                    {
                        /*
                         *  In office mode, skip "OWS Connection" page
                         *            GoHome
                        */
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.OwsCmplt;
                            _oobeSetupHelper.GoHome(_oobeArgs);
                        });
                        return;
                    }
                    else
                    {
                        // With retriesPossible at 2, the pre-decrement leaves 1 on the first pass
                        // and 0 on the second, so IsInternetAvailable is called once and a failed
                        // check waits one second before the loop ends.
                        int retriesPossible = 2;
                        bool okInternet = false;
                        while (!okInternet && --retriesPossible > 0)
                        {
                            okInternet = _oobeSetupHelper.ConnectionHelper.IsInternetAvailable("");
                            if (!okInternet)
                            {
                                await Task.Delay(1000);
                            }
                        }
                        if (!okInternet)
                        {
                            _logger?.LogInfo("No Internet (we are on Wifi) cannot go to OWS");
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                           {
                               _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailNoInternet;
                               _oobeSetupHelper.GoHome(_oobeArgs);
                           });
                            return;
                        }
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            _oobeSetupHelper.GoToPage(PageId.OobeStartOws, _oobeArgs);
                        });
                    }
                }
                else
                {
                    // Only logged, to tell manually added devices apart from other providers when
                    // the device fails the online checks.
                    var providerType = _oobeSetupHelper.CurrentDevice.Discovery.ProviderGuid == DeviceProviderId.Manual ? "Manual" : "not Manual";
                    _logger?.LogInfo("OOBE HandleDiscoveredFromPickerNetworkDevice IP:" + _oobeSetupHelper.CurrentDevice.IpAddress + " Provider:" + providerType);
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                   {
                       _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailNoInternet;
                       _oobeSetupHelper.GoHome(_oobeArgs);
                   });
                    return;
                }
            }
            _logger?.LogExit(nameof(HandleDiscoveredFromPickerNetworkDevice));
        }

        /// <summary>
        /// Handles a picked USB device, and does nothing when there is no current device.
        /// DiscoveredPrinters is replaced by a new list holding only that device. The USB-only, CDM
        /// and optional business-model checks run, the selection is saved, and a single UI-thread
        /// step picks the next page.
        /// </summary>
        private async Task HandleDiscoveredFromPickerUSBDevice()
        {
            if (_oobeSetupHelper.CurrentDevice != null)
            {
                _oobeSetupHelper.DiscoveredPrinters = new List<SmartAppDeviceDataContract>();
                _oobeSetupHelper.DiscoveredPrinters.Add(_oobeSetupHelper.CurrentDevice);
                _oobeSetupHelper.PrinterConnection = PrinterConnectionType.Usb;

                bool oldUsb = false;
                // oldUsb is set for a device that is online but not USB connected; it forces the
                // flow-entry count to 2 on both the picked device and the helper, and the run ends
                // on the home page.
                if (_oobeSetupHelper.CurrentDevice.IsOnline && !_oobeSetupHelper.CurrentDevice.IsUsbConnected)
                {
                    oldUsb = true;
                    _oobeArgs.DevicePicked.OobeFlowEntries = 2;
                    _oobeSetupHelper.NumberOfOobeFlowEntries = _oobeArgs.DevicePicked.OobeFlowEntries;
                }

                bool isUsbOnly = await CheckUsbOnlyDevice();

                InitializingText = _resourceInstance.GetString("ConnectToOws/Text");

                // CheckIfCdmPrinter must run before IsCdmCloudServicePrinter is read; the
                // business-model lookup runs only for such printers and only when the internet is
                // available.
                await _oobeSetupHelper.CheckIfCdmPrinter();

                if (_oobeSetupHelper.IsCdmCloudServicePrinter && _oobeSetupHelper.ConnectionHelper.IsInternetAvailable(""))
                {
                    await _oobeSetupHelper.CheckPrinterBizModel();
                }

                await _oobeSetupHelper.SaveRecentSelectedItem();

                // oldUsb and isUsbOnly are computed before switching to the UI thread, so the
                // lambda only reads them and makes no further awaits.
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    WaitingForData = false;
                    if (oldUsb)
                    {
                        // If printer to be setup is already USB connected, GoHome
                        _oobeSetupHelper.GoHome(_oobeArgs);
                    }
                    else
                    {
                        // A USB-only printer continues to OWS with connection type Usb when
                        // sessions are allowed. Any other printer is routed by business model:
                        // E2E, Flex with offer 1, or the Wi-Fi recommendation for everything else.
                        if (isUsbOnly)
                        {
                            /* If printer to be setup is USB connected only:
                             *         Directly enter OWS Step2, 
                             *         ConnectionType=Usb*/
                            _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
                            if (_oobeSetupHelper.CanCreateOwsSession)
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobeStartOws, _oobeArgs);
                            }
                            else
                            {
                                // CanCreateOwsSession == false, we cant go on unless printer is network connected
                                _oobeSetupHelper.GoHome(_oobeArgs);
                            }
                        }
                        else
                        {
                            if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
                            {
                                // USB with E2E license: offer to move the printer from USB to the network
                                _oobeSetupHelper.GoToPage(PageId.OobeForceUsbToNetwork, _oobeArgs);
                            }
                            else if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex && _oobeSetupHelper.PrinterBizModelOffer == 1)
                            {
                                // USB with flex license: offer to move the printer from USB to the network
                                _oobeSetupHelper.GoToPage(PageId.OobeFlexUsbToNetwork, _oobeArgs);
                            }
                            else
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobeUsbToWifiRecommend, _oobeArgs);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Asks the device for IP settings on the Wi-Fi Direct, managed WAP, Ethernet and primary
        /// Wi-Fi ports. Returns false as soon as any returned setting is on one of these four
        /// ports. Returns true when the call fails, returns no settings, or returns settings only
        /// for other ports.
        /// </summary>
        private async Task<bool> CheckUsbOnlyDevice()
        {
            bool isUSBOnly = true;

            List<ConnectivityPortType> types = new List<ConnectivityPortType>();
            types.Add(ConnectivityPortType.WiFiDirect);
            types.Add(ConnectivityPortType.WapManaged);
            types.Add(ConnectivityPortType.Ethernet);
            types.Add(ConnectivityPortType.PrimaryWifi);

            List<IPSettings> setIpSettingsList = null;
            // The settings arrive through the callback, so the list is read only after
            // GetIPSettings has returned true.
            if (await _deviceManager.DeviceOperationService.GetIPSettings(_oobeSetupHelper.CurrentDevice, types, value => { setIpSettingsList = value; })
               && setIpSettingsList != null && setIpSettingsList.Count > 0)
            {
                foreach (IPSettings ipset in setIpSettingsList)
                {
                    if (ipset.ConnectivityPort == ConnectivityPortType.Ethernet || ipset.ConnectivityPort == ConnectivityPortType.PrimaryWifi)
                    {
                        isUSBOnly = false;
                        break; //Not an USB Only printer
                    }
                    else if (ipset.ConnectivityPort == ConnectivityPortType.WapManaged || ipset.ConnectivityPort == ConnectivityPortType.WiFiDirect)
                    {
                        isUSBOnly = false;
                        break; //Not an USB Only printer
                    }
                }
            }
            return isUSBOnly;
        }
        #endregion
    }
}
