/*
 * Waits for a printer to be found or installed during setup, then moves to the next setup page or
 * shows a retry prompt. FirstTimeInit must run before Initialize or any handler, because every
 * later step reads the helper and the navigation arguments it stores. Initialize prepares the
 * title bar and calls CheckNetworkAndFindPrinter, which refreshes the known Wi-Fi SSID and then
 * picks one of three polling loops. The choice depends on whether the helper has a current device
 * and on its progress state. Each loop runs at most 30 passes, and on success or timeout it sets
 * WaitingForData false and then either navigates through the shared helper or raises one of the
 * error flags. The error handlers clear those flags and then run the check again or navigate away.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication;
using HPResourceInstance.Abstractions;
using System.Collections.Generic;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class OobeWaitForPrinterViewModel : CancelPageViewModel
    {
        IResourceInstance _resourceInstance;
        /// <summary>
        /// The base class is given PageId.OobeWaitForPrinter. A null logger throws here at once,
        /// because every method below writes to the logger on entry.
        /// </summary>
        public OobeWaitForPrinterViewModel(ILogHelper logger) : base(PageId.OobeWaitForPrinter)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            _logger = logger;
        }

        /// <summary>
        /// True while a search is in progress. The search paths set it back to false before they
        /// navigate or raise an error flag.
        /// </summary>
        private bool _waitingForData;
        public bool WaitingForData { get { return _waitingForData; } set { SetProperty(ref _waitingForData, value); } }
        /// <summary>
        /// This is the shared setup helper taken from the arguments in FirstTimeInit. It carries
        /// the flow state this page reads and writes (current device, progress state, connection
        /// type, discovered printers), and it performs all page navigation.
        /// </summary>
        IOobeSetupHelper _oobeSetupHelper;

        public bool ShowPopupUI
        {
            get
            {
                return _showPopupUI;
            }
            set
            {
                SetProperty(ref _showPopupUI, value);
            }
        }

        bool _showPrinterModelName;

        public bool ShowPrinterModelName { get { return _showPrinterModelName; } set { SetProperty(ref _showPrinterModelName, value); } }

        /// <summary>
        /// Raised when a Usb or TempUsb search runs out of passes. It is cleared by Initialize,
        /// OnErrorUSBRetryHandler and OnErrorCheckConnHandler.
        /// </summary>
        bool _showUsbError = false;
        private readonly ILogHelper _logger;

        public bool ShowUsbError
        {
            get { return _showUsbError; }
            set { SetProperty(ref _showUsbError, value); }
        }

        /// <summary>
        /// Raised for two cases: a USB printer with no network, no known SSID and no internet, or a
        /// USB-to-Ethernet match that times out. The Ethernet retry handler and
        /// OnErrorTryWifiHandler clear it.
        /// </summary>
        bool _showEthernetError = false;
        public bool ShowEthernetError
        {
            get { return _showEthernetError; }
            set { SetProperty(ref _showEthernetError, value); }
        }

        /// <summary>
        /// Raised when no connected profile exists and the connection type is not Usb. While it is
        /// set, CheckNetworkAndFindPrinter skips the printer search.
        /// </summary>
        bool _showInternetError = false;
        public bool ShowInternetError
        {
            get { return _showInternetError; }
            set { SetProperty(ref _showInternetError, value); }
        }

        /// <summary>
        /// Passed to every GoToPage, GoHome and GoBack call, and also exposed to the base class as
        /// ExtensionEventArgs.
        /// </summary>
        OobeExtCommandEventArgs _oobeArgs;

        /// <summary>
        /// Holds the raw result of the latest discovery pass. Each pass replaces it rather than
        /// adding to it, so it may be null; the ?. checks in the logs and tests allow for that.
        /// </summary>
        List<SmartAppDeviceDataContract> _deviceList = new List<SmartAppDeviceDataContract>();
        private bool _showPopupUI;

        /// <summary>
        /// Stores the arguments and their helper and mirrors both to the base class. It then copies
        /// CanCreateOwsSession onto the helper, so later steps that read the helper see the value
        /// given for this run.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
                throw new ArgumentNullException(nameof(oobeArgs));
            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            // This throws when the arguments carry no helper. By that point _oobeArgs is already
            // stored.
            if (_oobeSetupHelper == null)
                throw new ArgumentNullException(nameof(_oobeSetupHelper));

            // Hands the same arguments and helper to the base class properties, so base members
            // such as UpdateAssociatedStatus work on the same flow objects as this page.
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        /// <summary>
        /// Resets the cancel and error flags before checking ExitOobeSetup. A revisit therefore
        /// starts without an old prompt even when the page does nothing else.
        /// </summary>
        public async Task Initialize()
        {
            _logger.LogEnter();
            ShowCancelConfirmation = false;
            ShowEthernetError = false;
            ShowUsbError = false;
            ShowInternetError = false;
            WaitingForData = false;
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                // Routes the title bar's cancel to CancelButtonHandler and hides both the
                // navigation and the software back button while the search runs.
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false,false,null,false,true);
                _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
                _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
                _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

                WaitingForData = true;
                ShowUsbError = false;
                _logger.LogInfo($"CurrentState : {_oobeSetupHelper.CurrentState} CurrentDevice:{_oobeSetupHelper.CurrentDevice}");

                // Outside manual-install-then-exit mode, the ConnDet state is advanced to
                // CheckAssoc1. With a current device, that makes
                // FindAssociatedOrDiscoveredPrinters take the USB-selected matching loop instead
                // of the installation poll.
                if ((_oobeSetupHelper.ManualInstallThenExit == false) && (_oobeSetupHelper.CurrentState == OobeProgressStates.ConnDet))
                    _oobeSetupHelper.CurrentState = OobeProgressStates.CheckAssoc1;

                // Awaited, so LogExit runs only after the search and any UI-thread navigation it
                // awaits have finished.
                await CheckNetworkAndFindPrinter();
            }
            _logger.LogExit();
        }

        /// <summary>
        /// Refreshes ConnectedSsid and MappedEncryptionType from the adapter's connected profiles.
        /// It then either runs the printer search or, when the internet prompt is raised, waits 1 s
        /// and returns with the prompt still shown. Initialize and the retry handlers both call it.
        /// </summary>
        private async Task CheckNetworkAndFindPrinter()
        {
            WaitingForData = true;

            // Get Wifi information
            var oldEnc = _oobeSetupHelper.MappedEncryptionType;
            // The previous SSID and encryption are kept so they can be put back when profiles
            // exist but none of them is a usable Wi-Fi profile.
            string oldSsid = _oobeSetupHelper.ConnectedSsid;

            // Cleared before the lookup, so the emptiness test below shows whether this pass found
            // a Wi-Fi profile.
            _oobeSetupHelper.ConnectedSsid = string.Empty;

            var proflist = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();
            if (proflist != null && proflist.Count > 0)
            {
                _logger.LogInfo("GetConnectedProfiles : returned " + proflist.Count);

                foreach (var prof in proflist)
                {
                    // Takes the first profile that is Wi-Fi and whose SSID is not a beacon network
                    // per IsBeaconNetwork; later profiles are ignored. Example: for profiles
                    // [wired, beacon Wi-Fi, Wi-Fi "X"], the loop skips the first two and stores
                    // "X" with its encryption type.
                    if (prof.IsWifi && !prof.Ssid.IsBeaconNetwork())
                    {
                        _oobeSetupHelper.ConnectedSsid = prof.Ssid;
                        _oobeSetupHelper.MappedEncryptionType = prof.EncryptionType;
                        break;
                    }
                }
            }
            else if (_oobeSetupHelper.ConnectionTypeSelected != ConnectionType.Usb)
            {
                // A null or empty profile list raises the internet prompt for every connection
                // type except Usb. TempUsb still gets the prompt.
                ShowInternetError = true;
                WaitingForData = false;
            }

            // For a null list, `?.Count > 0` is false, so with no profiles at all the SSID stays
            // empty and is not restored. When profiles exist but none is a usable Wi-Fi one, which
            // the log takes as likely Ethernet, the previous SSID and encryption are put back.
            if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid) && proflist?.Count > 0)
            {
                _logger.LogInfo($"OobeWaitForPrinterViewModel::Initialize No Wifi Connection Likely Ethernet");
                _oobeSetupHelper.ConnectedSsid = oldSsid;
                _oobeSetupHelper.MappedEncryptionType = oldEnc;
            }
            else
            {
                _logger.LogInfo($"GetWifiConnectedSSID : local wifi is {_oobeSetupHelper.ConnectedSsid}");
            }

            // With the internet prompt up, the search is skipped. The flag stays set until
            // OnErrorOkHandler clears it and runs the check again.
            if (!ShowInternetError)
            {
                await FindAssociatedOrDiscoveredPrinters();
            }
            else
            {
                await Task.Delay(1000);
            }
        }

        public async void CancelButtonHandler()
        {
            // Awaits the base class's UpdateAssociatedStatus first, so the cancel confirmation
            // appears only after that refresh completes.
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        /// <summary>
        /// The flag must be cleared before the retry. CheckNetworkAndFindPrinter only ever sets
        /// ShowInternetError and searches only while it is false, so without this line the retry
        /// would just wait 1 s again.
        /// </summary>
        public async void OnErrorOkHandler()
        {
            WaitingForData = false;
            ShowInternetError = false;
            await CheckNetworkAndFindPrinter();
        }

        public void OnErrorCheckConnHandler()
        {
            WaitingForData = false;
            ShowUsbError = false;
            // Leaves the page through the helper's GoBack with the stored arguments instead of
            // retrying.
            _oobeSetupHelper.GoBack(_oobeArgs);
        }

        /// <summary>
        /// Repeats the whole check from the start, including the SSID refresh, not just the printer
        /// search.
        /// </summary>
        public async void OnErrorUSBRetryHandler()
        {
            WaitingForData = false;
            ShowUsbError = false;
            await CheckNetworkAndFindPrinter();
        }

        /// <summary>
        /// Works like the USB retry: clears the Ethernet prompt, then runs the full network check
        /// and printer search again.
        /// </summary>
        public async void OnErrorEthernetRetryHandler()
        {
            WaitingForData = false;
            ShowEthernetError = false;
            await CheckNetworkAndFindPrinter();
        }

        /// <summary>
        /// Sends E2E printers to OobeForceUsbToNetwork and Flex printers with offer 1 to
        /// OobeFlexUsbToNetwork. For any other business model it only clears the two flags and
        /// stays on this page.
        /// </summary>
        public void OnErrorTryWifiHandler()
        {
            WaitingForData = false;
            ShowEthernetError = false;
            // Lets first try force printer to switch wireless from USB - this is likely to happen during USB connection
            if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeForceUsbToNetwork, _oobeArgs);
                return;
            }
            else if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex && _oobeSetupHelper.PrinterBizModelOffer == 1)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeFlexUsbToNetwork, _oobeArgs);
                return;
            }
        }

        /// <summary>
        /// Chooses the search. With no current device, it discovers printers and compares them
        /// against the earlier list. With a current device in CheckAssoc1, it matches the
        /// discovered network printer to that device. Otherwise it polls the current device until
        /// it is installed. Example: a device in ConnDet reaches the matching loop, because
        /// Initialize has already changed ConnDet to CheckAssoc1.
        /// </summary>
        async Task FindAssociatedOrDiscoveredPrinters()
        {
            _logger.LogEnter("OobeWaitForPrinterViewModel::FindAssociatedOrDiscoveredPrinters");
            if (_oobeSetupHelper.CurrentDevice == null)
            {
                await FindAssociatedOrDiscoveredPrintersWithNoCurrentDevice();
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.CheckAssoc1)
            {
                await FindAssociatedOrDiscoveredPrintersWithUSBprinterSelected();
            }
            else
            {
                await FindAssociatedPrinters();
            }
        }


        /// <summary>
        /// Polls the helper until IsDeviceInstalled becomes true for CurrentDevice. Each pass
        /// begins with a 1 s delay, so the loop takes about 30 s plus the time of the association
        /// checks.
        /// </summary>
        private async Task FindAssociatedPrinters()
        {
            _logger.LogEnter("OobeWaitForPrinterViewModel::FindAssociatedPrinters");
            var startTime = DateTime.Now.Ticks;

            // retries 30 * 1000 = 30 secs
            var done = false;
            // The loop is a do-while with a pre-decrement test. Passes run with retries 30, 29,
            // down to 1, and then --retries gives 0 and the loop stops, so there are exactly 30
            // passes.
            var retries = 30;

            // The dispatcher calls this only when a device exists. This early return leaves
            // WaitingForData unchanged.
            if (_oobeSetupHelper.CurrentDevice == null)
            {
                _logger.LogError($"CurrentDevice:{_oobeSetupHelper.CurrentDevice} and IsUsbToEthernet:{_oobeSetupHelper.IsUsbToEthernet} should not come here");
                return;
            }

            do
            {
                _logger.LogInfo($@"while retries={retries} _deviceList.Count={_deviceList?.Count} DiscoveredPrinters.Count={_oobeSetupHelper.DiscoveredPrinters?.Count} ");
                await Task.Delay(1000);

                // The association is captured before the check, so InvokeDeviceAdded fires only on
                // the pass where it changes from false to true, not on every later pass.
                var tmpDeviceAssociated = _oobeSetupHelper.CurrentDevice.IsAssociated;
                await _oobeSetupHelper.CheckAssociatednessSaveDevice();

                if ((_oobeSetupHelper.CurrentDevice.IsAssociated) && (tmpDeviceAssociated == false))
                    _oobeSetupHelper.InvokeDeviceAdded(_oobeSetupHelper.CurrentDevice);

                // Only an installed device ends the loop. A device that is associated but not yet
                // installed keeps being polled until the passes run out.
                if (_oobeSetupHelper.IsDeviceInstalled)
                {
                    done = true;

                    // These base class flags are set before any branch below, so they hold for
                    // every installed outcome, including the early manual-install exit.
                    IsDeviceConnectedAndAssociated = true;

                    IsManualInstallNeeded = false;

                    if (_oobeSetupHelper.ManualInstallThenExit)
                    {

                        // The return inside the lambda ends only the lambda. The return after the
                        // await leaves the method, which also skips the timeout handling after the
                        // loop.
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            WaitingForData = false;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstSuccess;
                            _oobeSetupHelper.GoHome(_oobeArgs);
                            return;
                        });
                        return;
                    }

                    if (_oobeSetupHelper.IsOwsDone)
                    {
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            WaitingForData = false;
                            // Decides whether the first print is still pending. A null or empty
                            // PostOwsActivities gives false; a firstPrint entry gives its own
                            // value; entries without firstPrint give true. Example:
                            // {firstPrint:false} leads to Congrats, while {scan:true} gives true,
                            // so no page change happens here, and the loop still ends because done
                            // is set.
                            bool isOwsPrintProcess = false;
                            if (_oobeSetupHelper.PostOwsActivities != null && _oobeSetupHelper.PostOwsActivities.Count > 0)
                            {
                                if (_oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.firstPrint.ToString()))
                                {
                                    isOwsPrintProcess = _oobeSetupHelper.PostOwsActivities[OwsActivities.firstPrint.ToString()];
                                }
                                else
                                {
                                    isOwsPrintProcess = true;
                                }
                            }
                            if (isOwsPrintProcess ==false)
                            {
                                // After going to Congrats, the firstPrint key is removed. A later
                                // pass through this check then gives true if other entries remain,
                                // or false if the dictionary is now empty.
                                _oobeSetupHelper.GoToPage(PageId.OobeCongrats, _oobeArgs);
                                if (_oobeSetupHelper.PostOwsActivities != null)
                                {
                                    if (_oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.firstPrint.ToString()))
                                    {
                                        _oobeSetupHelper.PostOwsActivities.Remove(OwsActivities.firstPrint.ToString());
                                    }
                                }
                            }
                           
                            return;
                        });
                    }
                    else
                    {
                        // Extra checks apply only when the printer is not on a network and Usb is
                        // selected. Every other case falls through to OobeDiscoveredPrinterFound
                        // below.
                        if (!_oobeSetupHelper.CurrentDevice.IsNetworkConnected && (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb))
                        {
                            // With no known SSID, IsInternetAvailable decides the outcome: if it
                            // returns true, the flow falls through to the found page; if false,
                            // the Ethernet prompt is shown.
                            if (string.IsNullOrWhiteSpace(_oobeSetupHelper.ConnectedSsid))
                            {
                                if (_oobeSetupHelper.ConnectionHelper.IsInternetAvailable(string.Empty) == false)
                                {
                                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                    {
                                        WaitingForData = false;
                                        ShowEthernetError = true;
                                        return;
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                // With an SSID, the cloud business model chooses the page: E2E
                                // goes to OobeUsbSoftLanding, and Flex with offer 1 goes to
                                // OobeFlexUsbToNetwork. Any other model, or a failed lookup, falls
                                // through to the found page.
                                if (await _oobeSetupHelper.CheckPrinterBizModel())
                                {
                                    if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
                                    {
                                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                        {
                                            WaitingForData = false;
                                            _oobeSetupHelper.GoToPage(PageId.OobeUsbSoftLanding, _oobeArgs);
                                            return;
                                        });
                                        return;
                                    }
                                    else if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex && _oobeSetupHelper.PrinterBizModelOffer == 1)
                                    {
                                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                        {
                                            WaitingForData = false;
                                            _oobeSetupHelper.GoToPage(PageId.OobeFlexUsbToNetwork, _oobeArgs);
                                            return;
                                        });
                                        return;
                                    }
                                }
                                else
                                {
                                    _logger.LogError("Could not get BizModel from cloudservices .. assuming Flex");
                                }
                            }
                        }
                        // Not reached after the Ethernet prompt above is shown, so that prompt
                        // stays on this page.
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            WaitingForData = false;
                            _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                            return;
                        });
                    }
                }
            } while (done == false && --retries > 0);

            // The timeout branches are tested in order: manual-install-then-exit goes home as
            // failed, then Usb or TempUsb shows the USB prompt, then the ManualInstall or DevAdded
            // states go home, and anything else opens the found page with an empty list. Example:
            // a Wi-Fi setup in DevAdded goes home rather than to the empty list.
            if (!done)
            {
                _logger.LogTiming($" Failed !done  at:", startTime);
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (_oobeSetupHelper.ManualInstallThenExit)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstFail;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb
                        || _oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                    {
                        WaitingForData = false;
                        ShowUsbError = true;
                        return;
                    }
                    else if (_oobeSetupHelper.CurrentState == OobeProgressStates.ManualInstall
                        || _oobeSetupHelper.CurrentState == OobeProgressStates.DevAdded)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else
                    {
                        WaitingForData = false;
                        // Empties the shared list before opening the found page, so no printer
                        // from an earlier search is carried onto it.
                        _oobeSetupHelper.DiscoveredPrinters.Clear();
                        _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                        return;
                    }
                });
            }
            _logger.LogExit("OobeWaitForPrinterViewModel::FindAssociatedPrinters");
        }

        /// <summary>
        /// Runs up to 30 discovery passes. A printer counts as a candidate only if it is new
        /// compared with DiscoveredPrinters, or if it is online now but was offline in that list. A
        /// pass sleeps 1 s only when no candidate appears.
        /// </summary>
        private async Task FindAssociatedOrDiscoveredPrintersWithNoCurrentDevice()
        {
            _logger.LogEnter("OobeWaitForPrinterViewModel::FindAssociatedOrDiscoveredPrintersWithNoCurrentDevice");
            var startTime = DateTime.Now.Ticks;

            // retries 30 * 1000 = 30 secs
            var done = false;
            var retries = 30;

            var bWaitingForAssociatedDevice = false;
            {
                _logger.LogInfo($@"bWaitingForAssociatedDevice:{bWaitingForAssociatedDevice} IsUsbToEthernet:{_oobeSetupHelper.IsUsbToEthernet}");
            }

            do
            {
                _logger.LogInfo($@"while retries={retries} _deviceList.Count={_deviceList?.Count} DiscoveredPrinters.Count={_oobeSetupHelper.DiscoveredPrinters?.Count} ");

                // Each pass takes a fresh discovery result and replaces _deviceList; results from
                // earlier passes are not merged in.
                var tmpDeviceList = await _oobeSetupHelper.SetupUtils.DiscoverPrinters();
                _deviceList = tmpDeviceList;
                _logger.LogInfo($@"AFTER         _deviceList.Count={_deviceList?.Count} DiscoveredPrinters.Count={_oobeSetupHelper.DiscoveredPrinters?.Count}");
                var likelyPrinters = new List<SmartAppDeviceDataContract>();
                if (_deviceList?.Count > 0)
                {
                    _logger.LogInfo($"new count={_deviceList.Count} and old count = {_oobeSetupHelper.DiscoveredPrinters?.Count}");
                    if (_oobeSetupHelper.DiscoveredPrinters?.Count > 0)
                    {
                        // Candidate rule, with an example: the earlier list holds A (offline) and
                        // C (offline), and discovery returns A (online), B and C (offline). A has
                        // come online, B is new, and C is unchanged, so the candidates are A and
                        // B.
                        foreach (var printerInList in _deviceList.ToList())
                        {
                            if (printerInList != null)
                            {
                                // Equals on the discovered entry decides which earlier entry, if
                                // any, is the same printer.
                                var foundPrinter = _oobeSetupHelper.DiscoveredPrinters.FirstOrDefault(p => printerInList.Equals(p));
                                if (foundPrinter == null || (printerInList.IsOnline && !foundPrinter.IsOnline))
                                {
                                    likelyPrinters.Add(printerInList);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When there is no earlier list, every discovered entry becomes a
                        // candidate.
                        likelyPrinters.AddRange(_deviceList);
                    }
                }

                // The delay sits only in the else branch. Candidates that are later filtered down
                // to none do not cause a delay, so the next pass rediscovers at once, and the pass
                // count rather than elapsed time limits the loop.
                if (likelyPrinters.Count > 0)
                {
                    _logger.LogInfo($" likelyPrinters count = {likelyPrinters.Count}");

                    if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb
                        || _oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                    {
                        // Filter USB printers
                        var usbPrinters = new List<SmartAppDeviceDataContract>();
                        foreach (var d in likelyPrinters)
                        {
                            // For Usb and TempUsb, only candidates whose discovery data reports a
                            // connected USB link are kept.
                            if (d != null && d.Discovery.Usb.IsConnected)
                            {
                                usbPrinters.Add(d);
                            }
                        }
                        _logger.LogInfo($" usbPrinters count = {usbPrinters.Count}");

                        // If any USB printers found move to discovered page
                        if (usbPrinters.Count > 0)
                        {
                            // In manual-install-then-exit mode, any USB candidate counts as
                            // success without checking its association, and DiscoveredPrinters is
                            // left untouched.
                            if (_oobeSetupHelper.ManualInstallThenExit)
                            {
                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    WaitingForData = false;
                                    _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstSuccess;
                                    _oobeSetupHelper.GoHome(_oobeArgs);
                                    return;
                                });
                                return;
                            }
                            else
                            {
                                // Only the filtered printers replace the shared list, and the
                                // found page then opens with them.
                                _oobeSetupHelper.DiscoveredPrinters = usbPrinters;

                                done = true;

                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    WaitingForData = false;
                                    _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                                    return;
                                });
                            }
                        }
                    }
                    else // WIFI
                    {
                        // Every connection type other than Usb and TempUsb takes this branch,
                        // which keeps the candidates that report a network connection.
                        var networkedPrinters = new List<SmartAppDeviceDataContract>();
                        foreach (var d in likelyPrinters)
                        {
                            if (d.IsNetworkConnected)
                            {
                                networkedPrinters.Add(d);
                            }
                        }
                        _logger.LogInfo($" networkedPrinters count = {networkedPrinters.Count}");

                        if (networkedPrinters.Count > 0)
                        {
                            if (_oobeSetupHelper.ManualInstallThenExit)
                            {
                                // Success is judged only from the first networked printer's
                                // association, as this path has no current device.
                                if (networkedPrinters[0].IsAssociated)
                                {
                                    _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstSuccess;
                                }
                                else
                                {
                                    _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstFail;
                                }

                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    WaitingForData = false;
                                    _oobeSetupHelper.GoHome(_oobeArgs);
                                    return;
                                });
                                return;
                            }
                            else
                            {
                                _oobeSetupHelper.DiscoveredPrinters = networkedPrinters;

                                done = true;

                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    WaitingForData = false;
                                    _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                                    return;
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Waits only when this pass produced no candidate at all.
                    await Task.Delay(1000);
                }
            } while (done == false && --retries > 0);

            if (!done)
            {
                _logger.LogTiming($" Failed !done  at:", startTime);
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (_oobeSetupHelper.ManualInstallThenExit)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstFail;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb
                        || _oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                    {
                        WaitingForData = false;
                        ShowUsbError = true;
                        return;
                    }
                    else if (_oobeSetupHelper.CurrentState == OobeProgressStates.ManualInstall
                        || _oobeSetupHelper.CurrentState == OobeProgressStates.DevAdded)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.DiscoveredPrinters.Clear();
                        _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                        return;
                    }
                });
            }
            _logger.LogExit("OobeWaitForPrinterViewModel::FindAssociatedOrDiscoveredPrintersWithNoCurrentDevice");
        }

        /// <summary>
        /// Uses the same candidate rule, then looks for the network instance of CurrentDevice: by
        /// UUID when IsUsbToEthernet is set, otherwise by IP address. The first match stops the
        /// scan, so at most one printer is kept.
        /// </summary>
        private async Task FindAssociatedOrDiscoveredPrintersWithUSBprinterSelected()
        {
            _logger.LogEnter("OobeWaitForPrinterViewModel::FindAssociatedOrDiscoveredPrintersWithUSBprinterSelected");
            var startTime = DateTime.Now.Ticks;

            // retries 30 * 1000 = 30 secs
            var done = false;
            var retries = 30;

            var bWaitingForAssociatedDevice = false;
            {
                _logger.LogInfo($@"bWaitingForAssociatedDevice:{bWaitingForAssociatedDevice} IsUsbToEthernet:{_oobeSetupHelper.IsUsbToEthernet}");
            }

            do
            {
                _logger.LogInfo($@"while retries={retries} _deviceList.Count={_deviceList?.Count} DiscoveredPrinters.Count={_oobeSetupHelper.DiscoveredPrinters?.Count} ");

                // As in the no-device loop, each pass's discovery result replaces _deviceList.
                var tmpDeviceList = await _oobeSetupHelper.SetupUtils.DiscoverPrinters();
                _deviceList = tmpDeviceList;
                _logger.LogInfo($@"AFTER         _deviceList.Count={_deviceList?.Count} DiscoveredPrinters.Count={_oobeSetupHelper.DiscoveredPrinters?.Count}");
                var likelyPrinters = new List<SmartAppDeviceDataContract>();
                if (_deviceList?.Count > 0)
                {
                    _logger.LogInfo($"new count={_deviceList.Count} and old count = {_oobeSetupHelper.DiscoveredPrinters?.Count}");
                    if (_oobeSetupHelper.DiscoveredPrinters?.Count > 0)
                    {
                        foreach (var printerInList in _deviceList.ToList())
                        {
                            if (printerInList != null)
                            {
                                var foundPrinter = _oobeSetupHelper.DiscoveredPrinters.FirstOrDefault(p => printerInList.Equals(p));
                                if (foundPrinter == null || (printerInList.IsOnline && !foundPrinter.IsOnline))
                                {
                                    likelyPrinters.Add(printerInList);
                                }
                            }
                        }
                    }
                    else
                    {
                        likelyPrinters.AddRange(_deviceList);
                    }
                }
                if (likelyPrinters.Count > 0)
                {
                    _logger.LogInfo($" likelyPrinters count = {likelyPrinters.Count}");

                    var networkedPrinters = new List<SmartAppDeviceDataContract>();
                    foreach (var d in likelyPrinters)
                    {
                        // A candidate must report a network connection, and CurrentDevice is
                        // checked for null on each candidate before its fields are read.
                        if (d.IsNetworkConnected && _oobeSetupHelper.CurrentDevice != null)
                        {
                            if (_oobeSetupHelper.IsUsbToEthernet)
                            {
                                //UUID based..


                                var usbDevice = _oobeSetupHelper.CurrentDevice;
                                var networkedDevice = d;


                                if (networkedDevice.IsNetworkConnected && !string.IsNullOrEmpty(usbDevice.Uuid) && !string.IsNullOrEmpty(networkedDevice.Uuid))
                                {
                                    // Both UUIDs are lower-cased and stripped of "urn:" and
                                    // "uuid:" before comparison. Example: "urn:uuid:ABCD-12"
                                    // becomes "abcd-12", the same as "uuid:abcd-12", so those two
                                    // match.
                                    var usbUuid = usbDevice.Uuid.ToLower().Replace("urn:", "").Replace("uuid:", "");
                                    var networkedUuid = networkedDevice.Uuid.ToLower().Replace("urn:", "").Replace("uuid:", "");
                                    if (usbUuid.Equals(networkedUuid))
                                    {
                                        networkedPrinters.Add(d);
                                        break;
                                    }
                                }
                                else
                                {
                                    // When either UUID is empty, this candidate is skipped and the
                                    // scan moves to the next one.
                                    continue;
                                }
                            }
                            else
                            {
                                // Without USB-to-Ethernet, a candidate matches when its IpAddress
                                // equals the current device's IpAddress.
                                if (_oobeSetupHelper.CurrentDevice.IpAddress == d.IpAddress)
                                {
                                    networkedPrinters.Add(d);
                                    break;
                                }
                            }
                        }
                    }

                    _logger.LogInfo($" networkedPrinters count = {networkedPrinters.Count}");

                    // This will be either one or zero - if one found then it is a trivial converge


                    if (networkedPrinters.Count > 0)
                    {
                        // In manual-install-then-exit mode, the matched printer's association
                        // decides between success and failure, and the page goes home either way.
                        if (_oobeSetupHelper.ManualInstallThenExit)
                        {
                            if (_oobeSetupHelper.CurrentDevice != null
                                && networkedPrinters[0].IsAssociated)
                            {
                                _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstSuccess;
                            }
                            else
                            {
                                _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstFail;
                            }

                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                WaitingForData = false;
                                _oobeSetupHelper.GoHome(_oobeArgs);
                                return;
                            });
                            return;
                        }
                        else
                        {
                            // The shared list is replaced by the single matched printer before
                            // navigation.
                            _oobeSetupHelper.DiscoveredPrinters = networkedPrinters;

                            done = true;

                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                WaitingForData = false;
                                if (_oobeSetupHelper.IsUsbToEthernet)
                                {
                                    if (networkedPrinters.Count == 1)
                                    {
                                        // PreviousDevice must be assigned before CurrentDevice is
                                        // overwritten, so the USB instance is kept while the
                                        // network instance becomes current. Setting the connection
                                        // type to Ethernet also means later checks against Usb no
                                        // longer match.
                                        _oobeSetupHelper.PreviousDevice = _oobeSetupHelper.CurrentDevice;
                                        _oobeSetupHelper.CurrentDevice = networkedPrinters[0];
                                        _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
                                        _oobeSetupHelper.GoToPage(PageId.OobeUnplugUsbCable, _oobeArgs);
                                    }
                                    else
                                    {
                                        _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                                    }
                                }
                                else
                                {
                                    _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                                }
                                return;
                            });
                        }
                    }
                }
                else
                {
                    // Waits 1 s only when the pass found no candidate. As in the other discovery
                    // loop, a pass whose candidates yield no match rediscovers at once.
                    await Task.Delay(1000);
                }
            } while (done == false && --retries > 0);

            if (!done)
            {
                _logger.LogTiming($" Failed !done  at:", startTime);
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (_oobeSetupHelper.ManualInstallThenExit)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.CurrentState = OobeProgressStates.CancelButManInstFail;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb
                        || _oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                    {
                        WaitingForData = false;
                        ShowUsbError = true;
                        return;
                    }
                    else if (_oobeSetupHelper.CurrentState == OobeProgressStates.ManualInstall
                        || _oobeSetupHelper.CurrentState == OobeProgressStates.DevAdded)
                    {
                        WaitingForData = false;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                        return;
                    }
                    else
                    {
                        // The last timeout branch differs from the other loops. With a current
                        // device, USB-to-Ethernet shows the Ethernet prompt on this page and any
                        // other setup goes to OobeManualInstall. Without a device, the page clears
                        // the list and opens the found page.
                        if (_oobeSetupHelper.CurrentDevice != null)
                        {
                            if (_oobeSetupHelper.IsUsbToEthernet)
                            {
                                WaitingForData = false;
                                ShowEthernetError = true;
                                return;
                            }
                            else
                            {
                                WaitingForData = false;
                                _oobeSetupHelper.GoToPage(PageId.OobeManualInstall, _oobeArgs);
                                return;
                            }
                        }
                        else
                        {
                            WaitingForData = false;
                            _oobeSetupHelper.DiscoveredPrinters.Clear();
                            _oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
                            return;
                        }
                    }
                });
            }
            // The exit log carries the dispatcher's name, not this method's name.
            _logger.LogExit("OobeWaitForPrinterViewModel::FindAssociatedOrDiscoveredPrinters");
        }
    }
}
