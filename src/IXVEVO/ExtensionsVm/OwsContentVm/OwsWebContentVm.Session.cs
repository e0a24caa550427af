/*
 * Drives an OWS setup run for one printer or for a user's onboarding. Initialize, or
 * InitializeUserSession alone, stores the device, connection helper and logon service and clears
 * the flags that end a run. StartOwsSession or StartUserOnboardingSession then creates the
 * session, and RunActions alternates between AddCommandsToPendingActions, which fills the shared
 * action queue, and PerformSetupCommand, which hands each dequeued action to its handler.
 * PerformExitActivities and the ExitOobeSetup flag end the loop early, and every step passes
 * through State, which appends to CumulativeStateString. StartOwsSession returns Error at once
 * unless Initialize set a device first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;
using OwsConventions = IXVEVO.OwsCommunication.Abstractions.Conventions;
using Task = System.Threading.Tasks.Task;

namespace IXVEVO.ExtensionsVm.OwsContentVm
{
    /// <summary>
    /// Runs an online setup session for a printer, or a user's onboarding session: it creates the
    /// session with the OWS service, fetches the actions the session hands out one after the other,
    /// runs the Perform method of each against the printer and reports its completion, and ends the
    /// session when none remain. The web frame the actions ask for is shown through NavigateUri and
    /// ShowWebFrame.
    /// </summary>
    public partial class OwsWebContentVm : BindableBase
    {
        private const string SettingsFileName = "HPSmartSettings.xml";

        private readonly IDeviceManager _deviceManager;
        private readonly IHPLauncher _launcher;
        private readonly IAppSettings _appSettings;
        private readonly IOwsCommunication _owsLib;
        private readonly ILogHelper _logger;
        private readonly IDeveloperSettings _developerSettings;
        private readonly ContentCommonHelper _commonHelper;
        private readonly IActionCommands _actionCommands;
        /// <summary>
        /// Built once in the constructor; because the lambda reads _sessionUri each time it fires,
        /// it always fetches from the printer session URL that StartOwsSession stored last, never
        /// from the user session URL, and the fetch result is discarded.
        /// </summary>
        private readonly TimerCallback _timerDelegate;
        /// <summary>
        /// Taken from the OWS library after InitializeSessionData and before the session is
        /// created; the action handlers write tokens and results into it and send it back with each
        /// completion report.
        /// </summary>
        private OwsSessionData _sessionData;
        /// <summary>
        /// The user-session counterpart, taken after InitializeUserSessionData and sent with
        /// completions of actions run with fromUserSession true.
        /// </summary>
        private OwsUserSessionData _userSessionData;
        private ILogonService _logonService;
        private string _sessionUri;
        private string _lastOobeStatusAsText;
        private string _lastProductStatusAsText;
        /// <summary>
        /// Set from the service's remaining count on each fetch; RunActions keeps going until this
        /// is true and the queue is empty.
        /// </summary>
        private bool _noRemainingActions;
        /// <summary>
        /// Disposed and cleared by StopActionsTimer, which also zeroes _timerCount; every way out
        /// of RunActions goes through it, and so does PerformExitActivities.
        /// </summary>
        private Timer _getActionsTimer;
        private int _timerCount;
        private string _navigateUri;
        private bool _showWebFrame;

        public OwsWebContentVm(IDeviceManager deviceManager, IHPLauncher launcher, IAppSettings appSettings, IHPSystemUtilities hpSystemUtilities,
            IOwsCommunication owsLib, ILogHelper logger, IDeveloperSettings developerSettings = null)
        {
            // Only these three are required; launcher, logger, system utilities and developer
            // settings may be null, and every logger call in this file uses the null-conditional
            // operator.
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            if (owsLib == null)
            {
                throw new ArgumentNullException(nameof(owsLib));
            }
            _deviceManager = deviceManager;
            _launcher = launcher;
            _appSettings = appSettings;
            _owsLib = owsLib;
            _logger = logger;
            _developerSettings = developerSettings;
            // With no system utilities the helper gets a null app version; the settings file name
            // is set on the helper here, before any setting is read.
            _commonHelper = new ContentCommonHelper(appSettings, hpSystemUtilities?.SystemInfo.GetAppVersion(), logger) { AppSettingsXml = SettingsFileName };
            _actionCommands = new ActionCommands(logger, "OWS");
            // Asking for the actions keeps the session alive while an action waits for the printer.
            _timerDelegate = state => _ = AddCommandsToPendingActions(_sessionUri);
            // Created empty here so it is not null before any session has run.
            PostOwsActivities = new Dictionary<string, bool>();
            CumulativeStateString = new StringBuilder();
        }

        public ILogHelper Logger => _logger;

        public SmartAppDeviceDataContract CurrentDevice { get; private set; }

        public IConnectionHelper ConnectionHelper { get; set; }

        public IShellTitleBar ShellTitleBar { get; set; }

        public OobeExtCommandEventArgs OobeArgs { get; set; }

        public ILogonService LogonService => _logonService;

        /// <summary>
        /// Read between actions by RunActions; set by PerformExitActivities and cleared by
        /// InitializeUserSession, so after a cancel it must be reset, by InitializeUserSession or
        /// this setter, before another session will run any action.
        /// </summary>
        public bool IsFlowCancelled { get; set; }

        /// <summary>
        /// Set when an action leaves the setup for a firmware update.
        /// </summary>
        public bool ExitOobeSetup { get; private set; }

        /// <summary>
        /// True while the sign-in offer shows before the session.
        /// </summary>
        public bool ShowLoginValueProp { get; set; }

        public bool SetAccountCreationOptedOut { get; set; }

        public bool OwsSetupCompleted { get; private set; }

        public bool IsUserOnboardingComplete { get; private set; }

        public bool IsCdmCloudServicePrinter { get; private set; }

        public PasswordStatusEnum PrinterEWSPassword { get; private set; }

        public Setting PrinterBasedUsageTrackingOptinSetting { get; private set; }

        public string FirstPrintUrl => _owsLib.FirstPrintUrl;

        /// <summary>
        /// What the session asked to be done after it, each activity with whether to do it.
        /// </summary>
        public Dictionary<string, bool> PostOwsActivities { get; private set; }

        public bool SkipInvitePrint { get; private set; }

        /// <summary>
        /// The states the sessions went through, for the setup's record.
        /// </summary>
        public StringBuilder CumulativeStateString { get; }

        /// <summary>
        /// The page the web frame shows.
        /// </summary>
        public string NavigateUri
        {
            get { return _navigateUri; }
            // Notifies on every assignment, even when the value is unchanged.
            private set
            {
                _navigateUri = value;
                NotifyPropertyChanged(OwsConventions.NAVIGATEURI);
            }
        }

        public bool ShowWebFrame
        {
            get { return _showWebFrame; }
            // Notifies on every assignment, even when the value is unchanged.
            private set
            {
                _showWebFrame = value;
                NotifyPropertyChanged(OwsConventions.SHOWWEBFRAME);
            }
        }

        /// <summary>
        /// Prepares a setup session for the device: the sign-in service (taken anew with
        /// forceLogonService), whether the printer offers cloud services over CDM, and the user's
        /// settings the actions read.
        /// </summary>
        public async Task Initialize(SmartAppDeviceDataContract device, IConnectionHelper connectionHelper, bool forceLogonService = false)
        {
            _logger?.LogEnter(device?.ToString());
            CurrentDevice = device;
            _owsLib.CurrentDevice = device;
            // A null device short-circuits the CDM query and leaves the flag false; the sign-in
            // handlers branch on this flag.
            IsCdmCloudServicePrinter = device != null && await _deviceManager.DeviceOperationService.IsCdmServiceSupported<CloudServices>(device);
            // Runs after the device is set, so the cancel and firmware-exit flags are cleared for
            // this device's run.
            await InitializeUserSession(connectionHelper, forceLogonService);
            // Read once and kept in the property; a later change to the stored setting is not seen
            // until Initialize runs again.
            PrinterBasedUsageTrackingOptinSetting = await _commonHelper.GetSetting("PrinterBasedUsageTrackingOptin");
            _logger?.LogExit($"cdm cloud services:{IsCdmCloudServicePrinter}");
        }

        /// <summary>
        /// Prepares a session of the user alone.
        /// </summary>
        public async Task InitializeUserSession(IConnectionHelper connectionHelper, bool forceLogonService = false)
        {
            _logger?.LogEnter();
            ConnectionHelper = connectionHelper;
            _owsLib.ConnectionHelper = connectionHelper;
            // A null result makes OfferSignIn skip the sign-in and makes the sign-in actions
            // report LostCommunication.
            _logonService = await _owsLib.InitializeLogonService(forceLogonService);
            // Without this reset, a cancel or firmware exit left over from an earlier run would
            // make RunActions return Cancelled or InFwUpdate before fetching any action.
            IsFlowCancelled = false;
            ExitOobeSetup = false;
            _noRemainingActions = false;
            // Compared exactly with "True", the text bool.ToString gives when onboarding
            // completion is saved; a missing setting or any other text, including "true" in lower
            // case, gives false.
            IsUserOnboardingComplete = await _commonHelper.GetSettingAsString("UserOnboardingCompleted") == bool.TrueString;
            _logger?.LogExit($"logon service:{_logonService != null}");
        }

        /// <summary>
        /// Runs the printer's setup session to its end: EndSession when every action ran and the
        /// session ended, Cancelled, InFwUpdate when an action left for a firmware update, Error
        /// when the service could not be reached. Before the session a user who is not signed in
        /// (and has not declined an account) is offered the sign-in.
        /// </summary>
        public async Task<OobeOwsState> StartOwsSession(bool isPostOobe)
        {
            _logger?.LogEnter($"isPostOobe:{isPostOobe}");
            // Unlike the URL failure below, this path shows no error to the user.
            if (CurrentDevice == null)
            {
                return State(OobeOwsState.Error);
            }
            // Keeps the earlier password status when the setup arguments or their helper are
            // missing.
            PrinterEWSPassword = OobeArgs?.OobeSetupHelper?.PrinterEWSPassword ?? PrinterEWSPassword;
            // The session goes ahead whatever the sign-in outcome; only the recorded states
            // differ.
            await OfferSignIn();

            State(OobeOwsState.StartSession);
            await _owsLib.InitializeSessionData();
            _sessionData = _owsLib.SessionData;
            // Set before serializing, so the JSON sent to CreateOwsSession carries the onboarding
            // type; printerSetup is the default when no setup arguments were given.
            _sessionData.app.onboardingType = OobeArgs?.onBoardingType ?? OwsSetupOnboardingType.printerSetup;
            var id = await _owsLib.CreateOwsSession(_owsLib.GetJsonString(_sessionData));

            State(OobeOwsState.GetSessionUrl);
            // A failed create, a null id, skips the URL request and lands in the same error path
            // as a missing URL.
            _sessionUri = id == null ? null : await _owsLib.GetSessionUrl(id);
            if (_sessionUri == null)
            {
                await _owsLib.DisplayError();
                return State(OobeOwsState.Error);
            }

            // fromUserSession false makes each completion go out with the printer session data.
            var state = await RunActions(_sessionUri, false);
            // Only a full run ends the session on the service, and a failed end turns it into
            // Error; InFwUpdate and Error leave the session neither ended nor cancelled.
            if (state == OobeOwsState.EndSession && !await _owsLib.EndOwsSession())
            {
                state = OobeOwsState.Error;
            }
            else if (state == OobeOwsState.Cancelled)
            {
                await _owsLib.CancelSession();
            }
            _logger?.LogExit(state.ToString());
            // The final outcome is recorded too: a run for a user already signed in that ends
            // normally adds
            // "CheckHpcLogin;StartSession;GetSessionUrl;GetSetupCommands;EndSession;" to
            // CumulativeStateString.
            return State(state);
        }

        /// <summary>
        /// Runs the user's onboarding session to its end, as StartOwsSession does a printer's.
        /// </summary>
        public async Task<OobeOwsState> StartUserOnboardingSession(OobeExtCommandEventArgs oobeArgs, bool isPostOobe)
        {
            _logger?.LogEnter($"isPostOobe:{isPostOobe}");
            // Stored so later handlers see this run's arguments; unlike StartOwsSession this needs
            // no CurrentDevice and offers no sign-in first.
            OobeArgs = oobeArgs;
            State(OobeOwsState.StartUserSession);
            await _owsLib.InitializeUserSessionData();
            _userSessionData = _owsLib.UserSessionData;
            _userSessionData.app.onboardingType = oobeArgs?.onBoardingType ?? OwsSetupOnboardingType.signin;
            // A failed create returns Error without showing an error, and no step here ends or
            // cancels the user session afterwards.
            var state = await _owsLib.CreateUserSession(_owsLib.GetJsonString(_userSessionData)) == null
                ? OobeOwsState.Error
                : await RunActions(_owsLib.UserSessionUrl, true);
            _logger?.LogExit(state.ToString());
            return State(state);
        }

        /// <summary>
        /// The cancel of the setup: the session stops after the running action.
        /// </summary>
        public void PerformExitActivities(object sender, object o)
        {
            _logger?.LogEnter();
            // RunActions sees this flag before the next action and returns Cancelled, and
            // StartOwsSession then cancels the session on the service.
            IsFlowCancelled = true;
            // Disposing the timer stops further callbacks from being scheduled, so no new action
            // fetches start for the cancelled session.
            StopActionsTimer();
            _logger?.LogExit();
        }

        /// <summary>
        /// Fetches the actions the session hands out now into the queue; false when the service
        /// cannot be reached.
        /// </summary>
        private async Task<bool> AddCommandsToPendingActions(string sessionUri)
        {
            // A null session URL counts as a failed fetch, the same as a null reply from the
            // service.
            var actions = sessionUri == null ? null : await _owsLib.GetSetupCommands(sessionUri);
            if (actions == null)
            {
                return false;
            }
            // A reply without an action list still counts as success and still updates the
            // remaining count.
            foreach (var action in actions.actions ?? new List<OwsAction>())
            {
                _actionCommands.Enqueue(action);
            }
            // Only a remaining count of exactly zero marks the end.
            _noRemainingActions = actions.remaining == 0;
            return true;
        }

        private async Task<OobeOwsState> RunActions(string sessionUri, bool fromUserSession)
        {
            State(OobeOwsState.GetSetupCommands);
            _noRemainingActions = false;
            // Example: a fetch returning two actions with remaining 0 runs both and leaves the
            // loop; a fetch returning no actions with remaining 1 loops back and fetches again at
            // once, with no delay between fetches.
            while (!IsFlowCancelled && !ExitOobeSetup && (!_noRemainingActions || !_actionCommands.Queue.IsEmpty))
            {
                // Fetches only when the queue is empty, so actions already queued, for instance by
                // the timer callback, run first.
                if (_actionCommands.Queue.IsEmpty && !await AddCommandsToPendingActions(sessionUri))
                {
                    StopActionsTimer();
                    await _owsLib.DisplayError();
                    return OobeOwsState.Error;
                }
                // The flags are rechecked before each dequeue; actions still queued when the run
                // stops stay in the queue.
                while (!IsFlowCancelled && !ExitOobeSetup && _actionCommands.Queue.TryDequeue(out var action))
                {
                    await PerformSetupCommand(sessionUri, action, fromUserSession);
                }
            }
            StopActionsTimer();
            // When several flags are set, Cancelled wins over InFwUpdate, which wins over
            // EndSession.
            return IsFlowCancelled ? OobeOwsState.Cancelled : ExitOobeSetup ? OobeOwsState.InFwUpdate : OobeOwsState.EndSession;
        }

        /// <summary>
        /// Runs the action's Perform method; an action this program does not know is reported as not
        /// supported.
        /// </summary>
        private async Task PerformSetupCommand(string sessionUri, OwsAction owsAction, bool fromUserSession)
        {
            _logger?.LogEnter(owsAction.command);
            // The name comparison is case-sensitive; a command with an unknown name is reported at
            // once and gets no handler.
            if (!Enum.TryParse(owsAction.command, out OwsSupportedActionsEnum command))
            {
                await ReportCompletion(owsAction, CompletionCodeEnum.CommandNotSupported);
                _logger?.LogExit("not supported");
                return;
            }
            switch (command)
            {
                case OwsSupportedActionsEnum.StartWebFrame:
                    await PerformStartWebFrame(owsAction);
                    break;
                case OwsSupportedActionsEnum.ConfigAutoFWUpdate:
                    await PerformConfigAutoFwUpdate(owsAction);
                    break;
                case OwsSupportedActionsEnum.GetOobeStatus:
                    // The completion for this case is reported here, from the code that
                    // PerformGetOobeStatusWithTimeout returns.
                    await ReportCompletion(owsAction, await PerformGetOobeStatusWithTimeout(sessionUri, owsAction, Param(owsAction, OwsConventions.OWS_KEY_ON_CHANGE)));
                    break;
                case OwsSupportedActionsEnum.GetProductStatus:
                    await PerformGetProductStatus(sessionUri, owsAction);
                    break;
                case OwsSupportedActionsEnum.GetInstantInkSuppliesInfo:
                    await PerformGetInstantInkSuppliesInfo(owsAction);
                    break;
                case OwsSupportedActionsEnum.ConfigDeviceAnalytics:
                    await PerformConfigDeviceAnalytics(owsAction);
                    break;
                case OwsSupportedActionsEnum.SetInkSubscriptionDeclare:
                    await PerformSetInkSubscriptionDeclare(owsAction);
                    break;
                case OwsSupportedActionsEnum.EnableWebServices:
                    await PerformEnableWebServices(owsAction);
                    break;
                case OwsSupportedActionsEnum.GetClaimPostcard:
                    await PerformGetClaimPostcard(owsAction);
                    break;
                case OwsSupportedActionsEnum.LaunchWebBrowser:
                    await PerformLaunchWebBrowser(owsAction);
                    break;
                case OwsSupportedActionsEnum.SetSetupOOBEStage:
                    await PerformSetSetupOOBEStage(owsAction);
                    break;
                case OwsSupportedActionsEnum.CalibratePrinter:
                    await PerformCalibratePrinter(owsAction);
                    break;
                case OwsSupportedActionsEnum.SkipCalibration:
                    await PerformSkipCalibration(owsAction);
                    break;
                case OwsSupportedActionsEnum.GetSupportedLocales:
                    await PerformGetSupportedLocales(owsAction);
                    break;
                case OwsSupportedActionsEnum.SetLocale:
                    await PerformSetLocale(owsAction);
                    break;
                case OwsSupportedActionsEnum.SetOWSSetupCompletedFlag:
                    await PerformSetOWSSetupCompletedFlag(owsAction, fromUserSession);
                    break;
                case OwsSupportedActionsEnum.SignInHp:
                    await PerformSignInHp(owsAction, fromUserSession);
                    break;
                case OwsSupportedActionsEnum.ForceSignInHp:
                    await PerformForceSignInHp(owsAction, fromUserSession);
                    break;
                case OwsSupportedActionsEnum.SetUserOnboardingCompleted:
                    await PerformSetUserOnboardingComplete(owsAction, fromUserSession);
                    break;
                case OwsSupportedActionsEnum.TriggerFwUpdate:
                    await PerformTriggerFwUpdate(owsAction);
                    break;
                case OwsSupportedActionsEnum.ExitPostFwUpdate:
                    await PerformExitPostFwUpdate(owsAction);
                    break;
                case OwsSupportedActionsEnum.PerformPostOwsActivities:
                    await PerformPostOwsActivities(owsAction);
                    break;
                case OwsSupportedActionsEnum.LaunchAuthBrowser:
                    await PerformLaunchAuthBrowser(owsAction);
                    break;
                case OwsSupportedActionsEnum.StopWebFrame:
                    await PerformStopWebFrame(owsAction);
                    break;
            }
            _logger?.LogExit(owsAction.command);
        }

        /// <summary>
        /// Offers a user who is not signed in, and has not declined an account, to sign in.
        /// </summary>
        private async Task OfferSignIn()
        {
            State(OobeOwsState.CheckHpcLogin);
            // Because of short-circuit order, IsUserLoggedIn is queried only when a logon service
            // exists and the user has not opted out of an account.
            if (_logonService == null || SetAccountCreationOptedOut || await _logonService.IsUserLoggedIn())
            {
                return;
            }
            State(OobeOwsState.ShowValueProp);
            // Raised for the whole sign-in call and lowered after it returns, whatever the
            // outcome.
            ShowLoginValueProp = true;
            State(OobeOwsState.ShowLogin);
            // createAccount false asks for a sign-in rather than account creation; status updates
            // are only logged.
            var signedIn = await _logonService.SignInUser(false, status => _logger?.LogInfo(LogLevel.Info, $"sign-in status {status}"));
            ShowLoginValueProp = false;
            // Either outcome lets the session proceed; only the recorded state differs.
            State(signedIn ? OobeOwsState.UserLoggedIn : OobeOwsState.UserFailedLogIn);
        }

        private void StopActionsTimer()
        {
            // Works when no timer exists, so every exit path can call it without checking.
            _getActionsTimer?.Dispose();
            _getActionsTimer = null;
            _timerCount = 0;
        }

        private OobeOwsState State(OobeOwsState state)
        {
            // Appends the enum name and a semicolon, e.g. "GetSessionUrl;", and returns the same
            // value so callers can write return State(...).
            CumulativeStateString.Append(state).Append(';');
            _logger?.LogInfo(LogLevel.Info, $"OWS state {state}");
            return state;
        }
    }
}
