/*
 * Runs the page that enables web services on the current printer by driving an inner
 * OwsWebContentVm through an OWS session and then navigating back. Callers set ShellTitleBar and
 * CurrentDevice or CurrentDeviceVm, call FirstTimeInit with the OWS library and connection helper,
 * and then call Initialize. Initialize refreshes the logon token, polls for internet and runs
 * StartOwsSession in post-OOBE mode. When the session ends in EndSession, NextButtonHandler
 * refreshes the claimed-printer data and goes back. Failure paths set the inner view model to
 * null, so FirstTimeInit must build a new one before Initialize runs again.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;
using IXVEVO.ExtensionsVm.OwsContentVm;

namespace IXVEVO.ExtensionsVm.ConnectAnywhereVm

{
    public class CAEnableWebServicesVm : BindableBase
    {
        private readonly IDeviceManager _deviceManager;
        private OwsWebContentVm _owsWebContentVm;
        private bool _isFlowCancelled;
        private IOwsCommunication _owsLib;
        private IConnectionHelper _connectionHelper;
        private IHPLauncher _launcher;
        private readonly ILogHelper _logger;
        private IDeveloperSettings _developerSettings;
        private IAppSettings _appSettings;
        private IHPSystemUtilities _hpSystemUtilities;
        private OobeOwsState _currentState;
        private IShellTitleBar _shellTitleBar;

        /// <summary>
        /// WaitingForData is set before the argument checks, so the page starts in its waiting
        /// state. Every dependency except developerSettings is required, and they are checked in
        /// order from logger to hpSystemUtilities. The two page ids go to BindableBase.
        /// </summary>
        public CAEnableWebServicesVm(IDeviceManager deviceManager, IHPLauncher launcher, IAppSettings appSettings,
            IHPSystemUtilities hpSystemUtilities, ILogHelper logger, IDeveloperSettings developerSettings = null) : base(PageId.CAEnableWebServices, PageId.PrinterInfoMaster)
        {
            WaitingForData = true;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }

            if (launcher == null)
            {
                throw new ArgumentNullException("launcher");
            }

            if (appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }

            if (hpSystemUtilities == null)
            {
                throw new ArgumentNullException("hpSystemUtilities");
            }

            _deviceManager = deviceManager;
            _logger = logger;
            _developerSettings = developerSettings;
            _appSettings = appSettings;
            _hpSystemUtilities = hpSystemUtilities;
            _launcher = launcher;
        }

        public OwsWebContentVm OwsContentVm
        {
            get
            {
                return _owsWebContentVm;
            }
            set
            {
                _owsWebContentVm = value;
            }
        }

        public bool WaitingForData { get; set; }

        public IShellTitleBar ShellTitleBar
        {
            get
            {
                return _shellTitleBar;
            }
            set
            {
                _shellTitleBar = value;
            }
        }

        public SmartAppDeviceDataContract CurrentDevice { get; set; }
        public IDeviceVm CurrentDeviceVm { get; set; }

        /// <summary>
        /// Read-only. StartOwsSession counts EndSession as success only while this is false.
        /// </summary>
        public bool IsFlowCancelled
        {
            get
            {
                return _isFlowCancelled;
            }
        }

        public bool IsGettingCommands { get; set; }

        public bool ExitOobeSetup { get; private set; }

        /// <summary>
        /// The OWS library gets the connection helper only when a new inner view model is created.
        /// The inner view model gets it on every call, so a reused instance still picks up the
        /// newest helper.
        /// </summary>
        public void FirstTimeInit(IOwsCommunication owsLib, IConnectionHelper connectionHelper)
        {
            // first tile init is unique because once at installation we MUST create a new owswebcontentvm but after
            // installations we dont want to recreate it  because the log file gets destroyed in the process
            _owsLib = owsLib;
            if (_owsLib == null)
            {
                throw new ArgumentNullException("_owsLib");
            }
            _connectionHelper = connectionHelper;
            if (_connectionHelper == null)
            {
                throw new ArgumentNullException("_connectionHelper");
            }
            if (_owsWebContentVm == null)
            {
                _logger?.LogInfo(LogLevel.DBG, "new owsWebContentVm");
                _owsWebContentVm = new OwsWebContentVm(_deviceManager, _launcher, _appSettings, _hpSystemUtilities, _owsLib, _logger, _developerSettings);
                _owsLib.ConnectionHelper = _connectionHelper;
            }
            if (_owsWebContentVm == null)
            {
                throw new ArgumentNullException("_owsWebContentVm");
            }
            _owsWebContentVm.ConnectionHelper = _connectionHelper;
        }

        /// <summary>
        /// Runs only after a completed OWS session. With a connected service and a device, it first
        /// loads the authorized claimed printers. UpdateIsClaimedPrinter then passes the matching
        /// remote printer out through the delegate, and the device data is copied from it only when
        /// the call returns true and a printer came back. Authentication handling is enabled even
        /// when that block is skipped.
        /// </summary>
        public async Task NextButtonHandler()
        {
            _logger?.LogEnter("NextButtonHandler after OWS");
            IConnectedRemotePrinter connectedPrinter = null;
            if (_deviceManager.ConnectedService != null && CurrentDevice != null)
            {
                await _deviceManager.ConnectedService.GetAuthorizedClaimedPrinters(LogonServiceActive.Instance);
                if (
                    await
                        _deviceManager.UpdateIsClaimedPrinter(CurrentDevice,
                            delegate(IConnectedRemotePrinter value) { connectedPrinter = value; }))
                {
                    if (connectedPrinter != null)
                        _deviceManager.UpdateDdcFromRemotePrinter(CurrentDevice, connectedPrinter);
                }
            }
            _deviceManager.DeviceOperationService.EnableAuthenticationHandling(CurrentDevice, true);

            if (_shellTitleBar != null)
            {
                // Navigation touches UI state, so it is marshalled to the UI thread and awaited
                // before the exit log.
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    _shellTitleBar.GoBack();
                });
            }
            _logger?.LogExit("NextButtonHandler");
        }

        /// <summary>
        /// Does anything only while the login view is showing. The opt-out is recorded on both the
        /// inner view model and the OWS library, so _owsLib must already be set by FirstTimeInit.
        /// Hiding the login comes last.
        /// </summary>
        public void CancelButtonHandler()
        {
            _logger?.LogEnter("");
            if (_owsWebContentVm != null && _owsWebContentVm.ShowLoginValueProp)
            {
                _owsWebContentVm.SetAccountCreationOptedOut = true;
                _owsLib.SetAccountCreationOptedOut = true;  
                _owsWebContentVm.ShowLoginValueProp = false;
            }
            _logger?.LogExit("");

        }

        /// <summary>
        /// Requires a non-null _owsWebContentVm. With no CurrentDevice it returns at once without
        /// logging its exit. The inner view model is initialized here even when Initialize has just
        /// done so, and it then receives launch arguments that mark a legacy print-anywhere
        /// printer-setup onboarding.
        /// </summary>
        public async Task StartOwsSession(bool isPostOobe = false)
        {
            _logger?.LogEnter("StartOwsSession");
            bool succeeded = false;
            if (CurrentDevice == null)
            {
                return;
            }
            await _owsWebContentVm.Initialize(CurrentDevice, _connectionHelper, false);
            WaitingForData = false;
            OobeExtCommandEventArgs innerargs = new OobeExtCommandEventArgs
            {
                CanCreateOwsSession = true,
                AppSettings = _appSettings,
                LaunchFrom = OobeLaunchFrom.PrintAnywhereLegacy.ToString(),
                onBoardingType = OwsSetupOnboardingType.printerSetup
            };
            _owsWebContentVm.OobeArgs = innerargs;
            _currentState = await _owsWebContentVm.StartOwsSession(isPostOobe);
            _logger?.LogInfo(LogLevel.INFO, $"CurrentState={_currentState}");
            // Success hands off to NextButtonHandler and returns early, so the exit log below is
            // skipped on this path.
            if (_currentState == OobeOwsState.EndSession && IsFlowCancelled == false)
            {
                succeeded = true;

                await NextButtonHandler();
                return;

            }
            if (!succeeded)
            {
                // Cancelled, Error and ErrorMinLedm are only logged. No state is changed for them.
                if (_currentState == OobeOwsState.Cancelled)
                {
                    _logger?.LogError("user cancelled but we dont support this");
                }
                if (_currentState == OobeOwsState.Error)
                {
                    _logger?.LogError("user error what should we do or user didnt enter login stay on signin page");
                }
                if (_currentState == OobeOwsState.ErrorMinLedm)
                {
                    _logger?.LogError("possibly network issue");
                }
                // Only in post-OOBE mode does a failed session drop the inner view model and go
                // back. Otherwise the page and its view model stay as they are.
                if (isPostOobe)
                {
                    _owsWebContentVm = null;
                    _logger?.LogInfo(LogLevel.VER, "_owsWebContentVm set to null");
                    _shellTitleBar?.GoBack();

                }
            }

            _logger?.LogExit("StartOwsSession");
        }

        /// <summary>
        /// Starts saving the application devices without awaiting it. It then passes the event to
        /// the inner view model's exit activities, if one exists.
        /// </summary>
        private void OnCancelEvent(object sender, object o)
        {
            _deviceManager.SaveApplicationDevicesAsync();

            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.PerformExitActivities(sender, o);
            }
        }

        /// <summary>
        /// ShellTitleBar must be set before this call because it is used without a null check. Each
        /// branch that cannot reach OWS (no device, no logon service, failed token refresh, no
        /// internet) sets _owsWebContentVm to null and goes back.
        /// </summary>
        public async Task Initialize()
        {
            _logger?.LogEnter("Initialize");
            WaitingForData = true;
            _shellTitleBar.SetTitleBarElements(null, PageId.CADisabledPage, false, false, null, false);
            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.ShellTitleBar = _shellTitleBar;
            }

            // A supplied CurrentDeviceVm wins over the manager's selection. If the selected item
            // is not a SmartAppDeviceDataContract, the cast gives null and the no-device branch
            // runs.
            if (CurrentDeviceVm != null)
            {
                CurrentDevice = CurrentDeviceVm.DeviceModel;
            }
            else
            {
                CurrentDevice = _deviceManager.SelectedItem as SmartAppDeviceDataContract;
            }

            if (CurrentDevice != null)
            {
                await _owsWebContentVm.Initialize(CurrentDevice, _connectionHelper, false);
                WaitingForData = false;
                if (LogonServiceActive.Instance != null)
                {
                    // Waiting goes back on while the token refresh and the internet check run.
                    WaitingForData = true;

                    if (await LogonServiceActive.Instance.RefreshToken())
                    {
                        // The pre-decrement means the loop checks while retries is 4, 3, 2 and 1.
                        // That gives at most four checks, with a one-second wait after each failed
                        // one, the last included, so about four seconds before giving up.
                        int retries = 5;
                        bool okInternet = false;
                        while (okInternet == false && --retries > 0)
                        {
                            okInternet = _owsWebContentVm.ConnectionHelper.IsInternetAvailable("");
                            if (!okInternet)
                            {
                                await Task.Delay(1000);
                            }
                        }
        
                        if (!okInternet)
                        {
                            _logger?.LogInfo(LogLevel.DBG, "No Internet cannot go to OWS", true);
                            // On the UI thread the state is set to Error before the tag is built,
                            // so tracking records "Result_Error" for PostOobePage before the page
                            // goes back.
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                _currentState = OobeOwsState.Error;
                                    WaitingForData = false;
                                    _owsWebContentVm = null;
                                    _logger?.LogInfo(LogLevel.VER, "_owsWebContentVm set to null");
                                    string tagval = "Result_" + _currentState.ToString();
                                    TrackerSingleton.Instance?.PdsmqApi.ScreenDisplayedAsync(TrackerSingleton.Instance.AppFlow, null,
                                        "PostOobePage", tagval, TrackerSingleton.Instance.LocalContext);
                                    _shellTitleBar?.GoBack();

                                });
                            return;
                        }

                        // StartOwsSession may already have navigated back or dropped the view
                        // model. The tracking tag is built from whatever state it left in
                        // _currentState.
                        await StartOwsSession(true);
                        string tagValue = "Result_" + _currentState.ToString();
                        TrackerSingleton.Instance?.PdsmqApi.ScreenDisplayedAsync(TrackerSingleton.Instance.AppFlow, null,
                            "PostOobePage", tagValue, TrackerSingleton.Instance.LocalContext);
                        WaitingForData = false;
                    }
                    else
                    {
                        // Token refresh failed.
                        _owsWebContentVm = null;
                        _logger?.LogInfo(LogLevel.VER, "_owsWebContentVm set to null");
                        _shellTitleBar?.GoBack();
                    }
                }
                else
                {
                    // No logon service is active, so no session can be started.
                    _owsWebContentVm = null;
                    _logger?.LogInfo(LogLevel.VER, "_owsWebContentVm set to null");
                    _shellTitleBar?.GoBack();
                }
            }
            else
            {
                // No device could be resolved from either source.
                _owsWebContentVm = null;
                _logger?.LogInfo(LogLevel.VER, "_owsWebContentVm set to null");
                _shellTitleBar?.GoBack();
            }

            _logger?.LogExit("Initialize");
        }
    }
}
