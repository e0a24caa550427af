/*
 * Runs the OOBE page that holds a printer's OWS web session and then moves the setup flow to its
 * next page. FirstTimeInit stores the event args, the shared setup helper and the OWS library, and
 * creates an OwsWebContentVm. Initialize must run after it: it prepares the title bar, initializes
 * the web content model and awaits StartOwsSession. StartOwsSession copies the session outcome
 * into the helper, sets a progress state and either goes home or calls NextButtonHandler, which
 * deals with Wi-Fi Direct and association before opening the done page. The helper's ExitOobeSetup
 * flag acts as the shared cancel signal, and setting the web content model to null on cancel makes
 * the next visit create a new one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionsVm.OwsContentVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class OobeStartOwsViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
        private readonly IAppSettings _appSettings;
        private readonly IHPSystemUtilities _hpSystemUtilities;
        private readonly IXVEVO.Jarvis.DevSettings.IDeveloperSettings _developerSettings;
        private ILogonService _logonService;
        private readonly IHPLauncher _launcher;
        /// <summary>
        /// FirstTimeInit and StartOwsSession create this model when it is null, and the cancel and
        /// go-home paths set it back to null.
        /// </summary>
        private OwsContentVm.OwsWebContentVm _owsWebContentVm;
        private IOobeSetupHelper _oobeSetupHelper;
        /// <summary>
        /// Only the IsFlowCancelled getter writes this, and it refreshes the value from the helper
        /// on every read.
        /// </summary>
        private bool _isFlowCancelled;
        private IXVEVO.OwsCommunication.Abstractions.IOwsCommunication _owsLib;
        private string _lastProductStatusAsText = String.Empty;
        private string _lastOobeStatusAsText = String.Empty;

        private readonly ILogHelper _logger;
        /// <summary>
        /// Passed to every GoHome and GoToPage call that leaves this page.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;

        /// <summary>
        /// Throws ArgumentNullException for each null dependency except developerSettings, which
        /// may be null and is passed to OwsWebContentVm unchanged. _logonService stays null until
        /// Initialize takes it from the web content model.
        /// </summary>
        public OobeStartOwsViewModel(
            IDeviceManager deviceManager,
            IHPLauncher launcher,
            IAppSettings appSettings,
            IHPSystemUtilities hpSystemUtilities,
            ILogHelper logger,
            IXVEVO.Jarvis.DevSettings.IDeveloperSettings developerSettings = null) : base(PageId.OobeStartOws)
        {
            // Starts true so the page shows as loading until Initialize gets past its
            // ExitOobeSetup check.
            WaitingForData = true;
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            if (launcher == null)
            {
                throw new ArgumentNullException(nameof(launcher));
            }
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            if (hpSystemUtilities == null)
            {
                throw new ArgumentNullException(nameof(hpSystemUtilities));
            }
            _deviceManager = deviceManager;
            _logger = logger;
            _developerSettings = developerSettings;
            _appSettings = appSettings;
            _hpSystemUtilities = hpSystemUtilities;
            _logonService = null;
            _launcher = launcher;
        }

        public OwsContentVm.OwsWebContentVm OwsContentVm
        {
            get => _owsWebContentVm;
            set => _owsWebContentVm = value;
        }

        public bool WaitingForData { get; set; }
        /// <summary>
        /// Reading this is not a plain read: each access copies the helper's ExitOobeSetup into
        /// _isFlowCancelled and returns it. It needs FirstTimeInit to have set the helper first.
        /// </summary>
        public bool IsFlowCancelled => _isFlowCancelled = _oobeSetupHelper.ExitOobeSetup;

        public string NavigateUri { get; set; }
        public OobeOwsState CurrentState { get; set; }
        public bool ShowWebFrame { get; set; }
        public bool ShowLoginValueProp { get; set; }
        public string ValuePropWebUri { get; set; }
        public bool IsGettingCommands { get; set; }

        /// <summary>
        /// Must run before Initialize and the button handlers, because they use the helper, args
        /// and OWS library stored here. Throws when oobeArgs, its OobeSetupHelper or owsLib is
        /// null. A model that is already set, for example through OwsContentVm, is kept and not
        /// replaced.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs, IOwsCommunication owsLib)
        {
            _logger?.LogEnter(nameof(FirstTimeInit));
            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            _owsLib = owsLib;
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;

            // Source of localized strings; Initialize reads the "OobeSetup" title from it.
            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);
            if (_owsLib == null)
            {
                throw new ArgumentNullException(nameof(_owsLib));
            }
            if (_owsWebContentVm == null)
            {
                _logger?.LogInfo(LogLevel.Verbose, "new owsWebContentVm");
                _owsWebContentVm = new OwsWebContentVm(_deviceManager, _launcher, _appSettings, _hpSystemUtilities, _owsLib, _logger, _developerSettings);
            }
            if (_owsWebContentVm == null)
            {
                throw new ArgumentNullException(nameof(_owsWebContentVm));
            }

            _logger?.LogExit(nameof(FirstTimeInit));
        }

        /// <summary>
        /// Saves the selection, then sorts out Wi-Fi Direct and association only when the device is
        /// not yet installed. After that it turns authentication handling back on for every path
        /// and finally navigates on the UI thread.
        /// </summary>
        public async Task NextButtonHandler()
        {
            await _oobeSetupHelper.SaveRecentSelectedItem();
            if (!_oobeSetupHelper.IsDeviceInstalled)
            {
                _logger?.LogEnter("NextButtonHandler device is not associated", true);
                // Wi-Fi Direct is changed only for a non-phone setup whose connection is neither
                // Usb nor TempUsb. Authentication handling is turned off here and turned on again
                // after the association step.
                if (!_oobeSetupHelper.IsPhone &&
                    _oobeSetupHelper.ConnectionTypeSelected != ConnectionType.Usb &&
                    _oobeSetupHelper.ConnectionTypeSelected != ConnectionType.TempUsb)
                {
                    _oobeSetupHelper.DeviceManager.DeviceOperationService.EnableAuthenticationHandling(_oobeSetupHelper.CurrentDevice, false);
                    EnableDisableEnum setDirect = default(EnableDisableEnum);
                    // IsWifiDirectEnabled reports the current setting through the callback.
                    // setDirect is acted on only when the call returns true and the setting is
                    // Enable.
                    if (await _deviceManager.DeviceOperationService.IsWifiDirectEnabled(_oobeSetupHelper.CurrentDevice,
                            value => { setDirect = value; }))
                    {
                        if (setDirect == EnableDisableEnum.Enable)
                        {
                            try
                            {
                                if (await _deviceManager.DeviceOperationService.SetDirectPrintEnableDisable(
                                        _oobeSetupHelper.CurrentDevice, EnableDisableEnum.Disable))
                                {
                                    // Records that this flow switched Wi-Fi Direct off, and only
                                    // when the set call reports success.
                                    _oobeSetupHelper.WifiDirectDisabled = true;
                                }
                            }
                            catch (OperationCanceledException e)
                            {
                                // A cancelled set call is only logged, and the flow carries on to
                                // the association check.
                                _logger?.LogException("", e);
                            }
                        }
                    }
                }

                // The three connection flags are set only when the saved device reports
                // IsAssociated; otherwise they keep their earlier values.
                await _oobeSetupHelper.CheckAssociatednessSaveDevice();
                if (_oobeSetupHelper.CurrentDevice != null && _oobeSetupHelper.CurrentDevice.IsAssociated)
                {
                    IsDeviceConnected = true;
                    IsDeviceConnectedAndAssociated = true;
                    IsManualInstallNeeded = false;
                }
            }
            else
            {
                _logger?.LogEnter("NextButtonHandler device is associated", true);
            }
            _oobeSetupHelper.DeviceManager.DeviceOperationService.EnableAuthenticationHandling(_oobeSetupHelper.CurrentDevice, true);

            // A cancelled flow is checked before SkipInvitePrint. The OobeOwsDone page is reached
            // only when neither condition sends the flow home.
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (IsFlowCancelled)
                {
                    _owsWebContentVm = null;    // on a return trip must begin fresh
                    _logger?.LogInfo(LogLevel.Error, "_owsWebContentVm set to null");
                    _oobeSetupHelper.GoHome(_oobeArgs);
                    return;
                }
                // Checks the current device for null, like the association check above.
                if (_oobeSetupHelper.SkipInvitePrint && _oobeSetupHelper.CurrentDevice?.IsAssociated == true)
                {
                    // As on the cancel path, the model is dropped before going home so that a
                    // later visit starts a new session.
                    _owsWebContentVm = null;    
                    _logger?.LogInfo(LogLevel.Error, "_owsWebContentVm SkipInvitePrint set to null");
                    _oobeSetupHelper.GoHome(_oobeArgs);
                    return;
                }

                _oobeSetupHelper.GoToPage(PageId.OobeOwsDone, _oobeArgs);
            });

            _logger?.LogExit($"NextButtonHandler {_oobeSetupHelper.CurrentDevice}", true);
        }

        /// <summary>
        /// Registered as the title bar's cancel action in Initialize. While the login value prop is
        /// shown, the first cancel only opts out of account creation, hides the prop and passes the
        /// opt-out to the OWS library. Any other cancel refreshes association status and asks for
        /// confirmation.
        /// </summary>
        public async void CancelButtonHandler()
        {
            _logger?.LogEnter("");
            if (_owsWebContentVm != null && _owsWebContentVm.ShowLoginValueProp)
            {
                _owsWebContentVm.SetAccountCreationOptedOut = true;
                _owsWebContentVm.ShowLoginValueProp = false;
                _owsLib.SetAccountCreationOptedOut = _owsWebContentVm.SetAccountCreationOptedOut;
            }
            else
            {
                await UpdateAssociatedStatus();
                ShowCancelConfirmation = true;
                // Removing the handler before adding it keeps exactly one subscription, however
                // many times cancel is pressed.
                _oobeSetupHelper.CancelEvent -= OobeSetupHelperOnCancelEvent;
                _oobeSetupHelper.CancelEvent += OobeSetupHelperOnCancelEvent;
            }
            _logger?.LogExit("");
        }

        [SuppressMessage("ReSharper", "CyclomaticComplexity")]
        public async Task StartOwsSession(bool isPostOobe = false)
        {
            _logger?.LogEnter(nameof(StartOwsSession));
            bool succeeded = false;
            // Makes a new model when a cancel path has set it to null, so a retried session does
            // not reuse the old one.
            if (_owsWebContentVm == null)
            {
                _logger?.LogInfo(LogLevel.Verbose, "new owsWebContentVm");
                _owsWebContentVm = new OwsWebContentVm(_deviceManager, _launcher, _appSettings, _hpSystemUtilities, _owsLib, _logger, _developerSettings);
            }
            OobeOwsState resultObj = await _owsWebContentVm.StartOwsSession(isPostOobe);
            if (_owsWebContentVm != null)
            {
                // These six values are copied before any branch, so the helper holds the session
                // outcome on every path. IsFlowCancelled reads the ExitOobeSetup value set here.
                _oobeSetupHelper.ExitOobeSetup = _owsWebContentVm.IsFlowCancelled;
                _oobeSetupHelper.OwsCompleted = _owsWebContentVm.OwsSetupCompleted;
                _oobeSetupHelper.FirstPrintUrl = _owsWebContentVm.FirstPrintUrl;
                _oobeSetupHelper.PostOwsActivities = _owsWebContentVm.PostOwsActivities;
                _oobeSetupHelper.SkipInvitePrint = _owsWebContentVm.SkipInvitePrint;
                _oobeSetupHelper.IsUserOnboardingComplete = _owsWebContentVm.IsUserOnboardingComplete;
            }
            _logger?.LogInfo(LogLevel.Verbose, $"StartOwsSession {_oobeSetupHelper.CumulativeStateString}");

            // While firmware is updating, the flow always goes home. The model is marked cancelled
            // and dropped only when the flow was cancelled.
            if (resultObj == OobeOwsState.InFwUpdate)
            {
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (IsFlowCancelled)
                    {
                        if (_owsWebContentVm != null)
                        {
                            _owsWebContentVm.IsFlowCancelled = true;
                            _owsWebContentVm = null; // on a return trip must begin fresh
                        }
                        _logger?.LogInfo(LogLevel.Error, "_owsWebContentVm set to null");
                    }
                    _oobeSetupHelper.GoHome(_oobeArgs);
                });
                return;
            }

            // Success needs EndSession with no cancel. EndSession after a cancel falls to the last
            // branch, which sends the flow home with OwsFail unless the helper is already in
            // ManualInstall.
            if (resultObj == OobeOwsState.EndSession && !IsFlowCancelled)
            {
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsCmplt;
                _oobeSetupHelper.SkipInvitePrint = _owsWebContentVm.SkipInvitePrint;
                succeeded = true;
                await NextButtonHandler();
                return;
            }
            else if (resultObj == OobeOwsState.Cancelled)
            {
                // An OWS cancel marks the model cancelled, drops it and goes home on the UI
                // thread.
                _oobeSetupHelper.CurrentState = OobeProgressStates.Cancel;
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (_owsWebContentVm != null)
                    {
                        _owsWebContentVm.IsFlowCancelled = true;
                        _owsWebContentVm = null; // on a return trip must begin fresh
                    }
                    _oobeSetupHelper.GoHome(_oobeArgs);
                });
                return;
            }
            else
            {
                // This checks this page's own CurrentState and resultObj, as the minimum-LEDM
                // check does.
                if (CurrentState == OobeOwsState.Error || resultObj == OobeOwsState.Error)
                {
                    _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailSession;
                }
                // This check runs after the Error check, so ErrorMinLedm wins when both appear.
                // For example, CurrentState Error with resultObj ErrorMinLedm ends as
                // OwsFailMinLEDM.
                if (CurrentState == OobeOwsState.ErrorMinLedm || resultObj == OobeOwsState.ErrorMinLedm)
                {
                    _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailMinLEDM;
                }
                // Returns without any navigation when the helper is in ManualInstall, or in Cancel
                // with ManualInstallThenExit.
                if (_oobeSetupHelper.CurrentState == OobeProgressStates.ManualInstall ||
                    (_oobeSetupHelper.CurrentState == OobeProgressStates.Cancel && _oobeSetupHelper.ManualInstallThenExit))
                {
                    return; // already headed to another page
                }

                if (!succeeded)
                {
                    _logger?.LogInfo(LogLevel.Warning, "PopulateSessionData did not succeed", true);
                    // A cancel seen on either the helper or the model sends the flow home with
                    // OwsFail, replacing any more specific failure state set above.
                    if (IsFlowCancelled || _owsWebContentVm?.IsFlowCancelled == true)
                    {
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFail;
                            _logger?.LogInfo(LogLevel.Error, "flow cancelled", true);
                            _owsWebContentVm = null;    // on a return trip must begin fresh
                            _logger?.LogInfo(LogLevel.Error, "_owsWebContentVm set to null");
                            _oobeSetupHelper.GoHome(_oobeArgs);
                        });
                        return;
                    }

                    // Usb was chosen but the device is not USB-connected, so the state records a
                    // USB failure and the connection type NotWinUsb.
                    if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb &&
                        !_oobeSetupHelper.CurrentDevice.IsUsbConnected)
                    {
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.NotWinUsb;
                        _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailUsb;
                    }

                    // Any state other than the three specific failures becomes plain OwsFail. For
                    // example, a Cancel state without ManualInstallThenExit ends here as OwsFail.
                    if (_oobeSetupHelper.CurrentState != OobeProgressStates.OwsFailMinLEDM &&
                        _oobeSetupHelper.CurrentState != OobeProgressStates.OwsFailSession &&
                        _oobeSetupHelper.CurrentState != OobeProgressStates.OwsFailUsb)
                    {
                        _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFail;
                    }

                    if (!IsFlowCancelled)
                    {
                        // NextButtonHandler then runs the association step and opens the done
                        // page, unless SkipInvitePrint with an associated device sends the flow
                        // home.
                        await NextButtonHandler();
                    }
                }
            }
            _logger?.LogExit(nameof(StartOwsSession));
        }

        /// <summary>
        /// Only flags the model as cancelled. It neither drops the model nor navigates.
        /// </summary>
        public void StopSession()
        {
            _logger?.LogEnter(nameof(StopSession));
            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.IsFlowCancelled = true;
            }
            _logger?.LogExit(nameof(StopSession));
        }

        /// <summary>
        /// Subscribed to the helper's CancelEvent by CancelButtonHandler. It saves the selection
        /// and lets the model run its exit work when a model exists.
        /// </summary>
        private void OobeSetupHelperOnCancelEvent(object sender, object o)
        {
            _logger?.LogEnter("");
            _oobeSetupHelper.SaveRecentSelectedItem();
            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.PerformExitActivities(sender, o);
            }
            _logger?.LogExit("");
        }

        /// <summary>
        /// Does nothing except logging when ExitOobeSetup is already set, so WaitingForData stays
        /// true in that case. Needs FirstTimeInit to have created the model.
        /// </summary>
        public async Task Initialize()
        {
            _logger?.LogEnter($"{nameof(OobeStartOwsViewModel)} {nameof(Initialize)}", true);

            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                WaitingForData = false;
                _oobeSetupHelper.IsCdmPrinter = await _oobeSetupHelper.DeviceManager.DeviceOperationService.IsCdmServiceSupported<IXVEVO.Jarvis.DeviceSvcs.Cdm.IRemoteAuthHelper>(_oobeSetupHelper.CurrentDevice);
                // The onboarding type becomes printerSetup only when there is a current device;
                // otherwise the values already in the args and helper are kept.
                if (_oobeSetupHelper.CurrentDevice != null)
                {
                    _oobeArgs.onBoardingType = IXVEVO.OwsCommunication.OwsSetupOnboardingType.printerSetup;
                    _oobeSetupHelper.userOnboardingType = IXVEVO.OwsCommunication.OwsSetupOnboardingType.printerSetup;
                }

                _owsWebContentVm.OobeArgs = _oobeArgs;
                // The three user-onboarding launch sources get an empty title; every other launch
                // gets the localized OobeSetup title.
                if (_oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingLaunch.ToString() ||
                    _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingTile.ToString() ||
                    _oobeArgs.LaunchFrom == OobeLaunchFrom.UserOnboardingPerson.ToString())
                {
                    _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(string.Empty, PageId.OobeInitialize);
                }
                else
                {
                    _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(_resourceInstance.GetString("OobeSetup"), PageId.OobeInitialize);
                }
                _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
                _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
                _owsWebContentVm.ShellTitleBar = _oobeSetupHelper.ShellTitleBar;
                // The model gets the shell title bar before its own Initialize call. The cancel
                // action and the logon service are taken only after that call completes.
                await _owsWebContentVm.Initialize(_oobeSetupHelper.CurrentDevice, _oobeSetupHelper.ConnectionHelper);
                _owsWebContentVm.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
                _logonService = _owsWebContentVm.LogonService;
                ShowCancelConfirmation = false;

                WaitingForData = false;
                WaitingForData = true;

                // Set to StartOws before the session starts. When StartOwsSession returns, the
                // helper state holds the outcome, which the tracking call reports as Result_
                // followed by the state name.
                _oobeSetupHelper.CurrentState = OobeProgressStates.StartOws;
                IsDeviceConnected = true;
                await StartOwsSession();

                string activityName = $"Result_{_oobeSetupHelper.CurrentState.ToString()}";
                // The tracking call is skipped when there is no tracker instance.
                IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.ScreenDisplayedAsync
                    (IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null,
                    "OobeOwsDonePage", activityName, IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.LocalContext);

                WaitingForData = false;
            }

            _logger?.LogExit($"{nameof(OobeStartOwsViewModel)} {nameof(Initialize)}", true);
        }
    }
}
