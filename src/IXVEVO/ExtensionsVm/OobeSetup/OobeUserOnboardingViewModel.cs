/*
 * Runs the out-of-box setup page that hosts the user onboarding web session and turns its outcome
 * into progress states on the shared setup helper. The constructor checks and stores the
 * dependencies. FirstTimeInit must then run: it supplies the event args, the setup helper and the
 * communication object, and creates the web content view model if none exists. Initialize prepares
 * the title bar, starts a user session, checks internet access and the logon service, then calls
 * UserOnboardingSession. UserOnboardingSession maps the session's ending state onto the helper.
 * Initialize then reports a screen event, drops the web content view model on the UI thread and
 * sends the helper home. The cancel, stop and error-retry handlers act on the same helper and web
 * content view model.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OwsContentVm;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Most members dereference _oobeSetupHelper without a null check, so FirstTimeInit must run
    /// before Initialize, CancelButtonHandler, UserOnboardingSession or IsFlowCancelled.
    /// </summary>
    public class OobeUserOnboardingViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Looked up in the constructor and again in FirstTimeInit; its only use here is the
        /// spinner text in OnErrorOkHandler.
        /// </summary>
        private IResourceInstance _resourceInstance;

        private readonly IAppSettings _appSettings;

        private readonly IHPSystemUtilities _hpSystemUtilities;

        private readonly IDeveloperSettings _developerSettings;

        /// <summary>
        /// Stays null until Initialize copies the logon service from the web content view model
        /// after each session initialization.
        /// </summary>
        private ILogonService _logonService;

        private readonly IHPLauncher _launcher;
        private OwsWebContentVm _owsWebContentVm;
        private bool _showInternetError;
        private bool _showProgressRing;
        private string _spinnerText;
        private IOobeSetupHelper _oobeSetupHelper;
        private bool _isFlowCancelled;
        private IOwsCommunication _owsLib;
        private readonly Jarvis.Logger.ILogHelper _logger;
        private OobeExtCommandEventArgs _oobeArgs;

        private string _lastProductStatusAsText = string.Empty;

        private string _lastOobeStatusAsText = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceManager"> device manager </param>
        /// <param name="launcher"> launcher </param>
        /// <param name="appSettings"> app settings </param>
        /// <param name="hpSystemUtilities"> system utilities </param>
        /// <param name="logger"> logger </param>
        /// <param name="developerSettings">developer settings</param>
        public OobeUserOnboardingViewModel(IDeviceManager deviceManager,
                                           IHPLauncher launcher,
                                           IAppSettings appSettings,
                                           IHPSystemUtilities hpSystemUtilities,
                                           ILogHelper logger,
                                           IDeveloperSettings developerSettings = null)
                                       : base(PageId.OobeUserOnboarding)
        {
            // Set before the argument checks, so it is already true if the constructor throws
            // partway through.
            WaitingForData = true;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }


            if (deviceManager == null)
            {
                // ReSharper disable once NotResolvedInText
                throw new ArgumentNullException("deviceManager");
            }

            if (launcher == null)
            {
                throw new ArgumentNullException("launcher");
            }

            if (appSettings == null)
            {
                // ReSharper disable once NotResolvedInText
                throw new ArgumentNullException("appSettings");
            }

            if (hpSystemUtilities == null)
            {
                throw new ArgumentNullException("hpSystemUtilities");
            }

            _deviceManager = deviceManager;
            _logger = logger;
            // May be null because the parameter is optional; it is passed on as is to each
            // OwsWebContentVm created here.
            _developerSettings = developerSettings;

            _appSettings = appSettings;

            _hpSystemUtilities = hpSystemUtilities;

            _logonService = null;
            _launcher = launcher;

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        }


        /// <summary>
        /// If a caller sets this before FirstTimeInit or Initialize, those methods keep it and do
        /// not build a new one.
        /// </summary>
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

        /// <summary>
        /// Each read copies the helper's ExitOobeSetup flag into _isFlowCancelled, so the value
        /// always reflects the helper at the moment it is read.
        /// </summary>
        public bool IsFlowCancelled
        {
            get
            {
                return _isFlowCancelled = _oobeSetupHelper.ExitOobeSetup;
            }
        }

        public string NavigateUri { get; set; }

        /// <summary>
        /// Read only in UserOnboardingSession, where an Error or ErrorMinLedm value here marks the
        /// session as failed even if the session itself ended normally.
        /// </summary>
        public OobeOwsState CurrentState { get; set; }

        public bool ShowWebFrame { get; set; }

        public bool ShowLoginValueProp { get; set; }

        public string ValuePropWebUri { get; set; }

        public bool ShowInternetError
        {
            get
            {
                return _showInternetError;
            }
            set
            {
                SetProperty(ref _showInternetError, value, "ShowInternetError");
            }
        }

        public bool ShowProgressRing
        {
            get
            {
                return _showProgressRing;
            }
            set
            {
                SetProperty(ref _showProgressRing, value, "ShowProgressRing");
            }
        }

        public string SpinnerText
        {
            get
            {
                return _spinnerText;
            }
            set
            {
                SetProperty(ref _spinnerText, value, "SpinnerText");
            }
        }

        public bool IsGettingCommands { get; set; }

        /// <summary>
        /// Stores the arguments, then checks the helper and the communication object. A throw for a
        /// null owsLib therefore comes after _oobeArgs, _owsLib, ExtensionEventArgs and
        /// HelperObject have already been assigned.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs, IOwsCommunication owsLib)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException("oobeArgs");
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;

            _owsLib = owsLib;

            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException("_oobeSetupHelper");
            }

            ExtensionEventArgs = _oobeArgs;

            HelperObject = _oobeSetupHelper;

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

            if (_owsLib == null)
            {
                throw new ArgumentNullException("_owsLib");
            }

            if (_owsWebContentVm == null)
            {
                // Create and configure a new WebContent VM
                _logger?.LogInfo(LogLevel.Info, "new owsWebContentVm");
                _owsWebContentVm = new OwsWebContentVm(_deviceManager, _launcher, _appSettings, _hpSystemUtilities, _owsLib, _logger, _developerSettings);
            }

            if (_owsWebContentVm == null)
            {
                throw new ArgumentNullException("_owsWebContentVm");
            }
        }

        /// <summary>
        /// Called by the title bar's cancel action, which Initialize registers. While the login
        /// value proposition is shown, cancel records an opt-out from account creation and hides
        /// the proposition. Otherwise it refreshes the associated status and asks for cancel
        /// confirmation.
        /// </summary>
        public async void CancelButtonHandler()
        {
            _logger?.LogEnter();

            if (_owsWebContentVm != null && _owsWebContentVm.ShowLoginValueProp)
            {
                _owsWebContentVm.SetAccountCreationOptedOut = true;
                _owsWebContentVm.ShowLoginValueProp = false;
                // Copies the opt-out to the communication object as well, so both objects hold the
                // same choice.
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
            _logger?.LogExit();
        }

        public async Task UserOnboardingSession(bool isPostOobe = false)
        {
            _logger?.LogEnter("UserOnboardingSession");

            var succeeded = false;
            // The returned ending state decides which progress state the helper gets below.
            var endingState = await _owsWebContentVm.StartUserOnboardingSession(_oobeArgs, false);
            if (_owsWebContentVm != null)
            {
                // Adds the web session's state trail to the helper's running record, which the
                // next line logs.
                _oobeSetupHelper.CumulativeStateString.Append(_owsWebContentVm.CumulativeStateString);
            }
            _logger?.LogInfo(LogLevel.Info, $"UserOnboardingSession {_oobeSetupHelper.CumulativeStateString}");

            // Comparing with true treats a null web content view model as not cancelled.
            if (true == _owsWebContentVm?.IsFlowCancelled)
            {
                _oobeSetupHelper.ExitOobeSetup = true;
            }

            // Success needs an EndSession result and no exit request on the helper. Only then are
            // the web session's results copied to the helper.
            if (endingState == OobeOwsState.EndSession && !IsFlowCancelled)
            {
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsUserCmplt;
                if (_owsWebContentVm != null)
                {
                    _oobeSetupHelper.OwsCompleted = _owsWebContentVm.OwsSetupCompleted;
                    _oobeSetupHelper.FirstPrintUrl = _owsWebContentVm.FirstPrintUrl;
                    _oobeSetupHelper.PostOwsActivities = _owsWebContentVm.PostOwsActivities;
                    _oobeSetupHelper.SkipInvitePrint = _owsWebContentVm.SkipInvitePrint;
                    _oobeSetupHelper.IsUserOnboardingComplete = _owsWebContentVm.IsUserOnboardingComplete;
                }
                succeeded = true;
            }
            // Returns early, so a cancelled session skips the error mapping, the warning logs and
            // LogExit.
            if (endingState == OobeOwsState.Cancelled)
            {
                _oobeSetupHelper.CurrentState = OobeProgressStates.Cancel;
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    if (_owsWebContentVm != null)
                    {
                        _owsWebContentVm.IsFlowCancelled = true;
                    }
                });
                return;
            }
            // This checks the page's own CurrentState and the state the session ended in. The
            // MinLedm check after it runs last, so it overrides this failure state when both
            // apply.
            if (CurrentState == OobeOwsState.Error || endingState == OobeOwsState.Error)
            {
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsUserFailSession;
            }
            if (CurrentState == OobeOwsState.ErrorMinLedm || endingState == OobeOwsState.ErrorMinLedm)
            {
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsUserFailMinLEDM;
            }

            // A failed but cancelled session also returns before LogExit. Any other failure is
            // logged as a warning and falls through to LogExit.
            if (!succeeded)
            {
                if (IsFlowCancelled || true == _owsWebContentVm?.IsFlowCancelled)
                {
                    _logger?.LogInfo(LogLevel.Warning, "StartUserOnboardingSession canceled", true);
                    return;
                }
                _logger?.LogInfo(LogLevel.Warning, "StartUserOnboardingSession did not succeed", true);
            }
            _logger?.LogExit("UserOnboardingSession");
        }

        /// <summary>
        /// Only flags the web content view model as cancelled; it does nothing when that view model
        /// is null.
        /// </summary>
        public void StopSession()
        {
            _logger?.LogEnter("StopSession");
            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.IsFlowCancelled = true;
            }
            _logger?.LogExit("StopSession");

        }

        /// <summary>
        /// Subscribed by CancelButtonHandler. It saves the recently selected item on the helper
        /// before the web content view model performs its exit work.
        /// </summary>
        private void OobeSetupHelperOnCancelEvent(Object sender, Object o)
        {
            _logger?.LogEnter();
            _oobeSetupHelper.SaveRecentSelectedItem();
            if (_owsWebContentVm != null)
            {
                _owsWebContentVm.PerformExitActivities(sender, o);
            }
            _logger?.LogExit();
        }

        /// <summary>
        /// Does nothing but log when the helper already asks to exit setup.
        /// </summary>
        public async Task Initialize()
        {
            _logger?.LogEnter("OobeUserOnboardingViewModel Initialize", true);


            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                WaitingForData = false;
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements( null, PageId.OobeInitialize, false, false, null, false, false, false, false);
                _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
                _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

                if (_owsWebContentVm == null)
                {
                    // Create and configure a new WebContent VM
                    _logger?.LogInfo(LogLevel.Info, "new owsWebContentVm");
                    _owsWebContentVm = new OwsWebContentVm(_deviceManager, _launcher, _appSettings, _hpSystemUtilities, _owsLib, _logger, _developerSettings);
                }

                _owsWebContentVm.ShellTitleBar = _oobeSetupHelper.ShellTitleBar;
                // The session is initialized before the cancel handler is attached and before
                // LogonService is read, so both use the new session.
                await _owsWebContentVm.InitializeUserSession(_oobeSetupHelper.ConnectionHelper, false);
                _owsWebContentVm.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);

                _logonService = _owsWebContentVm.LogonService;

                ShowCancelConfirmation = false;
                WaitingForData = false;

                _oobeSetupHelper.CurrentState = OobeProgressStates.User;

                // Test Internet connection
                if (!_oobeSetupHelper.ConnectionHelper.IsInternetAvailable(""))
                {
                    if (ShowProgressRing)
                    {
                        await Task.Delay(4000);
                        ShowProgressRing = false;
                        ShowInternetError = !_oobeSetupHelper.ConnectionHelper.IsInternetAvailable("");
                    }
                    else
                    {
                        ShowInternetError = true;
                    }
                }
                else
                {
                    ShowInternetError = false;
                }


                if (!ShowInternetError)
                {

                    // Without an active logon service, the session is initialized once more. If
                    // there is still none, the page shows the internet error instead of starting
                    // onboarding.
                    if (LogonServiceActive.Instance == null)
                    {
                        await _owsWebContentVm.InitializeUserSession(_oobeSetupHelper.ConnectionHelper, false);
                        _logonService = _owsWebContentVm.LogonService;
                    }

                    if (LogonServiceActive.Instance == null)
                    {
                        ShowInternetError = true;
                    }
                }
                if (!ShowInternetError)
                {
                    // Show user onboarding ows
                    ShowProgressRing = false;
                    WaitingForData = true;
                    IsDeviceConnected = false;
                    await UserOnboardingSession(false);

                    // Builds the tracking label from the helper's state, for example
                    // "Result_OwsUserCmplt" after a successful session.
                    var state = "Result_" + _oobeSetupHelper.CurrentState.ToString();

                    TrackerSingleton.Instance?.PdsmqApi.ScreenDisplayedAsync(TrackerSingleton.Instance.AppFlow, null,
                        "OobeOwsDonePage", state, TrackerSingleton.Instance.LocalContext);

                    WaitingForData = false;
                    // Clearing the view model makes the next FirstTimeInit or Initialize build a
                    // fresh one. This happens on the UI thread together with the navigation home.
                    await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                    {
                        _owsWebContentVm = null;
                        _logger?.LogInfo(LogLevel.Verbose, "_owsWebContentVm set to null");
                        _oobeSetupHelper.GoHome(_oobeArgs);
                    });
                }
            }
            _logger?.LogExit("OobeUserOnboardingViewModel Initialize", true);
        }

        /// <summary>
        /// Sets ShowProgressRing before calling Initialize, so a retry after the error takes the
        /// delayed recheck path and shows the spinner text from the resource instance meanwhile.
        /// </summary>
        public async Task OnErrorOkHandler()
        {
            WaitingForData = false;
            ShowProgressRing = true;
            SpinnerText = _resourceInstance.GetString("SpinnerInternet1/Text");
            await Initialize();
        }

    }
}
