/*
 * Carries out web-content actions for HP sign-in, forced sign-in, onboarding completion, launching
 * an auth browser and triggering a firmware update. Each handler reads string parameters from
 * OwsAction.Params, does its work through the logon service, the device manager or _owsLib, and
 * settles on one CompletionCodeEnum. It then reports that code with _owsLib.SetActionCompletion,
 * and if the report returns false the action goes to _actionCommands.AddNotComplete. The sign-in
 * handlers write tokens into _userSessionData or _sessionData, chosen by fromUserSession, and push
 * them on with PerformPutUserToken. The sign-in and auth-browser handlers then send the
 * continuation URL to UpdateWebview before reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.SmartAppVm;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Auth;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Ows.Time;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Ows;
using IXVEVO.AppTracking.Abstractions;
using System.Threading;

namespace IXVEVO.ExtensionsVm.OwsContentVm
{
    public partial class OwsWebContentVm : BindableBase
    {
        /// <summary>
        /// Runs an interactive sign-in that creates an account when the landing page is "signup".
        /// fromUserSession picks both the session object that receives tokens or diagnostics and
        /// the one passed to SetActionCompletion, so the two always match.
        /// </summary>
        private async Task PerformSignInHp(OwsAction owsAction, bool fromUserSession = false)
        {
            _logger?.LogEnter("---PerformSignInHp");
            // Stays InvalidParameter only when continuationUrl is present with a null value,
            // because the guard below then skips the whole sign-in.
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string accountLandingPage = string.Empty;
            string oobeShowPage = string.Empty;
            bool createAccount = false;
            string authLocale = string.Empty; 
            string stateModifier = string.Empty;
            LoginMethod loginMethod = LoginMethod.Manual;

            // Values go through ?.ToString(), so a key that is present with a null value yields
            // null, while a missing key leaves string.Empty.
            if (owsAction.Params.ContainsKey("accountLandingPage")) { accountLandingPage = owsAction.Params["accountLandingPage"]?.ToString(); }
            if (owsAction.Params.ContainsKey("continuationUrl")) { oobeShowPage = owsAction.Params["continuationUrl"]?.ToString(); }
            _logger?.LogInfo(LogLevel.info, $"---PerformSetupCommand PerformSignInHp param ={accountLandingPage}" + " url = " + oobeShowPage);
            // A missing, empty or whitespace landing page falls back to "signup". Only an explicit
            // other value such as "signin" leaves createAccount false.
            if (string.IsNullOrWhiteSpace(accountLandingPage))
            {
                accountLandingPage = "signup";
            }
            // The callback passed to SignInUser sets this to the status code of the token
            // operation; it stays 0 if the callback never runs. It is written into the failure
            // diagnostics.
            int setStatusCode = 0;
            if (accountLandingPage != null && oobeShowPage != null)
            {
                // Comparison ignores case, so "SignUp" or "SIGNUP" also sets createAccount.
                if (string.Equals(accountLandingPage, "signup", StringComparison.OrdinalIgnoreCase))
                {
                    createAccount = true;
                }
                try
                {
                    if (_logonService != null)
                    {
                        // Checked before SignInUser so that a successful call can be told apart:
                        // already logged in gives CannotBeDoneAgainAlreadyPerformed and Auto
                        // tracking, otherwise Success and Manual tracking.
                        bool isUserAlreadyLoggedIn = await _logonService.IsUserLoggedIn();

                        bool success = await _logonService.SignInUser(createAccount, (value) => { setStatusCode = value; });

                        if (success)
                        {
                            string accessCode = _logonService.AccessCode;
                            string idToken = _logonService.IdToken;
                            // Tokens go into the user-session object when fromUserSession is set;
                            // otherwise they go into _sessionData.
                            if(fromUserSession)
                            {
                                _userSessionData.user.authz_access_token = _logonService.AccessCode;
                                _userSessionData.user.hpid_id_token = _logonService.IdToken;
                            }
                            else if(IsCdmCloudServicePrinter)
                            {
                                _sessionData.user.authz_access_token = _logonService.AccessCode;
                                _sessionData.user.hpid_id_token = _logonService.IdToken;
                            }
                            else
                            {
                                _sessionData.user.authz_access_token = _logonService.AccessCode;
                                _sessionData.user.hpid_id_token = _logonService.IdToken;
                            }

                            // CannotBeDoneAgainAlreadyPerformed is treated like Success further
                            // down, so the tokens are still pushed with PerformPutUserToken.
                            if (isUserAlreadyLoggedIn)
                            {
                                result = CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed;
                                loginMethod = LoginMethod.Auto;
                            }
                            else
                            {
                                result = CompletionCodeEnum.Success;
                            }
                        }
                        else
                        {

                            // Failure causes are checked in order: cancellation first, then a
                            // time-check error, and anything else maps to
                            // CommandFailedUnknownFailure.
                            if (_logonService.LoginCancelled)
                                result = CompletionCodeEnum.UserCancelled;
                            else if (_logonService.TimeCheckError)
                                result = CompletionCodeEnum.TimedOut;
                            else
                                result = CompletionCodeEnum.CommandFailedUnknownFailure;

                            // Diagnostics JSON combines endpoint initialisation state, the
                            // captured status code, and the state, error and error_description
                            // values from the last authorization callback. Any of these keys that
                            // is missing serialises as null.
                            string jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(new SignInHpDiagnostics
                            {
                                Authz_endpoints_initialized = _logonService.AuthService.AreEndpointsInitialized,
                                Token_operation_statuscode = setStatusCode,
                                Authorization_callback_parameters = new Authorization_callback_parameters
                                {
                                    State = GetLastAuthorizationCallbackParameter("state"),
                                    Error = GetLastAuthorizationCallbackParameter("error"),
                                    Error_description = GetLastAuthorizationCallbackParameter("error_description")
                                }
                            });

                            // On failure the token fields are emptied, so the session reported
                            // below carries no token from an earlier sign-in, alongside the status
                            // code and diagnostics JSON.
                            if (fromUserSession)
                            {
                                _userSessionData.user.authz_access_token = string.Empty;
                                _userSessionData.user.hpid_id_token = string.Empty;
                                _userSessionData.nonData.statusCode = setStatusCode;
                                _userSessionData.nonData.jsonResult = jsonResult;

                            }
                            else
                            {
                                _sessionData.user.authz_access_token = string.Empty;
                                _sessionData.user.hpid_id_token = string.Empty;
                                _sessionData.nonData.statusCode = setStatusCode;
                                _sessionData.nonData.jsonResult = jsonResult;

                            }

                        }
                        
                        // Tracking runs for both outcomes when a tracker exists. The result string
                        // comes from success alone, so the already-logged-in case is tracked as
                        // success with the Auto method.
                        if (TrackerSingleton.Instance != null)
                        {
                            string strResult = success ? GenericTaskResult.success.ToString() : GenericTaskResult.error.ToString();
                            await TrackerSingleton.Instance.TrackHpcLogin(strResult, LoginAction.Login, loginMethod).ConfigureAwait(false);

                            await TrackerSingleton.Instance.PdsmqApi.TrackPrintQueueInfoAsync();
                        }
                    }
                    else
                    {
                        // With no logon service there is nothing to sign in with. The code becomes
                        // LostCommunication and the token push below is skipped.
                        result = CompletionCodeEnum.LostCommunication;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    this._logger?.LogException("PerformSignInHp", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }

                // The same user object that just received the tokens is pushed. A false return
                // downgrades either success code to CommandFailedUnknownFailure.
                if (result == CompletionCodeEnum.Success || result == CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed)
                {
                    if (!await PerformPutUserToken(fromUserSession ? _userSessionData.user : _sessionData.user, fromUserSession))
                    {
                        result = CompletionCodeEnum.CommandFailedUnknownFailure;
                    }
                }
            }
            // Runs on every path, including InvalidParameter, with whatever continuation URL was
            // read, which may be empty or null.
            await UpdateWebview(oobeShowPage, result);

            bool isExecStatusSet = false;
            if (fromUserSession)
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _userSessionData, true);
            }
            else
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _sessionData, false);
            }

            if (!isExecStatusSet)
            {
                // A false return from SetActionCompletion means the completion was not recorded,
                // so the action and its code are queued as not complete.
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit($"---PerformSignInHp returns {result}");
        }

        /// <summary>
        /// Returns the value stored under key in the logon service's last authorization callback,
        /// or null when the service, the dictionary or the key is absent. Every call also logs all
        /// pairs, joined as key=value separated by commas.
        /// </summary>
        private string GetLastAuthorizationCallbackParameter(string key)
        {
            string forLogging = string.Empty;
            if (_logonService?.LastAuthorizationCallback != null)
            {
                forLogging = string.Join(",", _logonService?.LastAuthorizationCallback.Select(x => x.Key + "=" + x.Value));
            }
            _logger?.LogInfo(LogLevel.small, $" GetLastAuthorizationCallbackParameter key:{key} count:{_logonService?.LastAuthorizationCallback?.Count} {forLogging}");
            // Comparing to true turns a null from the ?. chain into false, so a missing service or
            // dictionary counts as key absent.
            return _logonService?.LastAuthorizationCallback?.ContainsKey(key) == true ? _logonService.LastAuthorizationCallback[key] : null;
        }

        /// <summary>
        /// Follows the same flow as PerformSignInHp but calls ForceSignInUser with a prompt
        /// (default "login") and the raw hide_create string. There is no landing page, and
        /// createAccount is never set, so it stays false.
        /// </summary>
        private async Task PerformForceSignInHp(OwsAction owsAction, bool fromUserSession = false)
        {
            _logger?.LogEnter("---PerformForceSignInHp");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string strhideCreate = string.Empty;
            string prompt = "login";
            string oobeShowPage = string.Empty;
            bool createAccount = false;
            string authLocale = string.Empty; 
            string stateModifier = string.Empty;
            LoginMethod loginMethod = LoginMethod.Manual;

            // A prompt key with a null value passes null to ForceSignInUser, replacing the "login"
            // default.
            if (owsAction.Params.ContainsKey("prompt")) { prompt = owsAction.Params["prompt"]?.ToString(); }
            if (owsAction.Params.ContainsKey("hide_create"))
            {
                // ForceSignInUser receives this raw string; the parsed bool on the next line is
                // not passed anywhere.
                strhideCreate = owsAction.Params["hide_create"]?.ToString();
                bool hideCreate = strhideCreate.ToLower() == "true";
            }
            if (owsAction.Params.ContainsKey("continuationUrl")) { oobeShowPage = owsAction.Params["continuationUrl"]?.ToString(); }

            _logger?.LogInfo(LogLevel.info, $"---PerformSetupCommand PerformForceSignInHp param =" + strhideCreate + " prompt= " + prompt + " url = " + oobeShowPage);
            int setStatusCode = 0;
            // Only a null continuationUrl value blocks the sign-in here; an absent key leaves it
            // empty and the flow proceeds.
            if (oobeShowPage != null)
            {
                try
                {
                    if (this._logonService != null)
                    {
                        bool isUserAlreadyLoggedIn = await _logonService.IsUserLoggedIn();

                        bool success = await _logonService.ForceSignInUser(createAccount, prompt, strhideCreate, (value) => { setStatusCode = value; });

                        if (success)
                        {
                            string accessCode = _logonService.AccessCode;
                            string idToken = _logonService.IdToken;
                            if(fromUserSession)
                            {
                                _userSessionData.user.authz_access_token = _logonService.AccessCode;
                                _userSessionData.user.hpid_id_token = _logonService.IdToken;
                            }
                            else if(IsCdmCloudServicePrinter)
                            {
                                _sessionData.user.authz_access_token = _logonService.AccessCode;
                                _sessionData.user.hpid_id_token = _logonService.IdToken;
                            }
                            else
                            {
                                _sessionData.user.authz_access_token = _logonService.AccessCode;
                                _sessionData.user.hpid_id_token = _logonService.IdToken;
                            }
                            // Same mapping as the normal sign-in: already logged in gives
                            // CannotBeDoneAgainAlreadyPerformed with Auto tracking.
                            if(isUserAlreadyLoggedIn)
                            {
                                result = CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed;
                                loginMethod = LoginMethod.Auto;
                            }
                            else
                            {
                                result = CompletionCodeEnum.Success;
                            }
                        }
                        else
                        {
                            // Same failure order as the normal sign-in: cancelled, then time-check
                            // error, then unknown.
                            if (this._logonService.LoginCancelled)
                                result = CompletionCodeEnum.UserCancelled;
                            else if (this._logonService.TimeCheckError)
                                result = CompletionCodeEnum.TimedOut;
                            else
                                result = CompletionCodeEnum.CommandFailedUnknownFailure;

                            string jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(new SignInHpDiagnostics
                            {
                                Authz_endpoints_initialized = _logonService.AuthService.AreEndpointsInitialized,
                                Token_operation_statuscode = setStatusCode,
                                Authorization_callback_parameters = new Authorization_callback_parameters
                                {
                                    State = GetLastAuthorizationCallbackParameter("state"),
                                    Error = GetLastAuthorizationCallbackParameter("error"),
                                    Error_description = GetLastAuthorizationCallbackParameter("error_description")
                                }
                            });

                            // Clears the tokens and stores the diagnostics in the session object
                            // selected by fromUserSession.
                            if (fromUserSession)
                            {
                                _userSessionData.user.authz_access_token = string.Empty;
                                _userSessionData.user.hpid_id_token = string.Empty;
                                _userSessionData.nonData.statusCode = setStatusCode;
                                _userSessionData.nonData.jsonResult = jsonResult;
                            }
                            else
                            {
                                _sessionData.user.authz_access_token = string.Empty;
                                _sessionData.user.hpid_id_token = string.Empty;
                                _sessionData.nonData.statusCode = setStatusCode;
                                _sessionData.nonData.jsonResult = jsonResult;
                            }
                        }
                        
                        if (TrackerSingleton.Instance != null)
                        {
                            string strResult = success ? GenericTaskResult.success.ToString() : GenericTaskResult.error.ToString();
                            await TrackerSingleton.Instance.TrackHpcLogin(strResult, LoginAction.Login, loginMethod).ConfigureAwait(false);

                            await TrackerSingleton.Instance.PdsmqApi.TrackPrintQueueInfoAsync();
                        }
                    }
                    else
                    {
                        result = CompletionCodeEnum.LostCommunication;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    this._logger?.LogException("PerformForceSignInHp", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }

                // Both success codes push the tokens, and a failed push turns the result into
                // CommandFailedUnknownFailure.
                if (result == CompletionCodeEnum.Success || result == CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed)
                {
                    if (!await PerformPutUserToken(fromUserSession ? _userSessionData.user : _sessionData.user, fromUserSession))
                    {
                        result = CompletionCodeEnum.CommandFailedUnknownFailure;
                    }
                }
            }
            // The webview is updated before the completion report, with InvalidParameter when the
            // sign-in was skipped.
            await UpdateWebview(oobeShowPage, result);

            bool isExecStatusSet = false;
            if (fromUserSession)
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _userSessionData, true);
            }
            else
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _sessionData, false);
            }

            if (!isExecStatusSet)
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit($"---PerformForceSignInHp returns {result}");
        }

        /// <summary>
        /// Records whether user onboarding is complete. When forceTokenExchange is "true", a token
        /// refresh runs first and its outcome becomes the stored flag; otherwise the flag is true.
        /// A missing logon service on the refresh path keeps InvalidParameter, so nothing is saved.
        /// </summary>
        private async Task PerformSetUserOnboardingComplete(OwsAction owsAction, bool fromUserSession = false)
        {
            _logger?.LogEnter("---PerformSetUserOnboardingComplete");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string strForceTokenExchange = string.Empty;
            bool isUserOnboardingComplete = true;
            int setStatusCode = 0;
            if (owsAction.Params.ContainsKey("forceTokenExchange")) { strForceTokenExchange = owsAction.Params["forceTokenExchange"]?.ToString(); }

            _logger?.LogInfo(LogLevel.info, $"---PerformSetupCommand PerformSetUserOnboardingComplete param forceTokenExchange=" + strForceTokenExchange);

            // Any letter case of "true" enables the exchange. An absent key leaves an empty
            // string, which gives false.
            bool forceTokenExchange = strForceTokenExchange.ToLower() == "true";

            if (forceTokenExchange)
            {
                try
                {
                    if (_logonService != null)
                    {
                        // A failed refresh does not fail the action. It only records onboarding as
                        // false, and the result still becomes Success.
                        if (await _logonService.RefreshToken(false, true, (value) => { setStatusCode=value;}))
                        {
                            isUserOnboardingComplete = true;
                        }
                        else
                        {
                            isUserOnboardingComplete = false;
                        }
                        // The refresh status code is copied only into the user-session object;
                        // _sessionData's status code is left as it was.
                        if(fromUserSession)
                        {
                            _userSessionData.nonData.statusCode = setStatusCode;
                        }
                        result = CompletionCodeEnum.Success;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    this._logger?.LogException("PerformSetUserOnboardingComplete", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }
            }
            else
            {
                result = CompletionCodeEnum.Success;
            }
            // Saves the flag through bool.ToString, so the stored value is "True" or "False". It
            // then updates the property and raises the onboarding event. If _appSettings is null,
            // only an error is logged and the result stays Success.
            if (result == CompletionCodeEnum.Success)
            {
                if (_appSettings != null)
                {
                    await _commonHelper.SaveSetting("UserOnboardingCompleted", isUserOnboardingComplete.ToString());
                    this.IsUserOnboardingComplete = isUserOnboardingComplete;
                    this._owsLib.InvokeUserOnboardingCompleteEvent();
                    _logger?.LogInfo(LogLevel.info, $"IsUserOnboardingComplete:{this.IsUserOnboardingComplete}");
                }
                else
                {
                    Logger?.LogError("_appSettings is null");
                }


            }

            bool isExecStatusSet = false;
            if (fromUserSession)
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _userSessionData, true);
            }
            else
            {
                isExecStatusSet = await _owsLib.SetActionCompletion(owsAction, result, _sessionData, false);
            }

            if (!isExecStatusSet)
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit($"---PerformSetUserOnboardingComplete returns {result}");
        }

        /// <summary>
        /// Opens the given authUrl through _owsLib and uses its return value as the result. An
        /// empty or whitespace authUrl, or a missing logon service, leaves InvalidParameter.
        /// </summary>
        private async Task PerformLaunchAuthBrowser(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformLaunchAuthBrowser");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string authUrl = string.Empty;
            string oobeContinueUrl = string.Empty;
            if (owsAction.Params.ContainsKey("authUrl")) { authUrl = owsAction.Params["authUrl"]?.ToString(); }
            if (owsAction.Params.ContainsKey("continuationUrl")) { oobeContinueUrl = owsAction.Params["continuationUrl"]?.ToString(); }

            _logger?.LogInfo(LogLevel.info, $"---PerformSetupCommand PerformLaunchAuthBrowser param = " + authUrl + " cont:" + oobeContinueUrl);

            if (!string.IsNullOrWhiteSpace(authUrl))
            {
                if (_logonService == null)
                {
                    result = CompletionCodeEnum.InvalidParameter;
                }
                else
                {
                    result = await _owsLib.LaunchAuthBrowser(authUrl);

                }
            }
            // Runs even when the browser was not launched, and completion is always reported
            // against _sessionData, never the user session.
            await UpdateWebview(oobeContinueUrl, result);

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData, false))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit($"---PerformLaunchAuthBrowser returns {result}");
        }

		/// <summary>
		/// Starts a firmware update on CurrentDevice. It waits for the action queue to drain,
		/// queries update status up to three times, clears the pending-update setting, then races
		/// the upgrade against a timeout and maps the outcome to a code. The default
		/// LostCommunication remains when the status query never succeeds.
		/// </summary>
		private async Task PerformTriggerFwUpdate(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformTriggerFwUpdate");
            CompletionCodeEnum result = CompletionCodeEnum.LostCommunication;
            FWUpdateType fWUpdateType;
            FWUpdateStatus fwUpdStatus;
            string treeAsText = String.Empty;
            int suggestedTimeout = 0;
            bool success = false;

            if (owsAction.Params.ContainsKey("timeout"))
            {
                // Convert.ToInt32 turns a null string into 0. A non-numeric value throws
                // FormatException, which the OperationCanceledException handler does not catch.
                suggestedTimeout = Convert.ToInt32(owsAction.Params["timeout"]?.ToString());
            }
            _logger?.LogInfo(LogLevel.info, $"---PerformSetupCommand PerformTriggerFwUpdate timeout = {suggestedTimeout}");

            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                base.NotifyPropertyChanged(nameof(this.CurrentDevice));
            });

            // Polls once a second for up to 15 seconds until the queue is empty, then carries on
            // either way. Because of the post-decrement, the log shows 14 when no wait was needed
            // and -1 when all 15 waits were used.
            int retries = 15;
            while (retries-- > 0 && !this._actionCommands.Queue.IsEmpty)
            {
                await Task.Delay(1000);
            }
            _logger?.LogInfo(LogLevel.small, $"retries:{retries} queue:{this._actionCommands.Queue.Count}");
            // Placeholders that the status callbacks overwrite when GetFirmwareUpdateStatus
            // reports values.
            fWUpdateType = FWUpdateType.Force;//Force
            fwUpdStatus = FWUpdateStatus.none; //none
            try
            {
                if (CurrentDevice.IsNetworkConnected)
                {
                    // Allows up to three attempts (retries 3, 2, 1) and stops early on success or
                    // when the flow is cancelled. If the flow is cancelled before any success,
                    // success stays false and the result is LostCommunication.
                    retries = 3;success = false;
                    while (!success && retries-- > 0 && !IsFlowCancelled)
                    {
                        success = await _deviceManager.DeviceOperationService.GetFirmwareUpdateStatus(
                                                            CurrentDevice,
                                                                (status) => { fwUpdStatus = status; },
                                                                (fwType) => { fWUpdateType = fwType; },
                                                                (fwInfo) => { treeAsText = fwInfo; }
                                                            );
                    }
					if (!success)
					{
						result = CompletionCodeEnum.LostCommunication;
					}
                    
                }
                else
                {
                    _logger?.LogInfo(LogLevel.small, $"CurrentDevice is not  NetworkConnected ret FWUpdatePrinterDoesNotHaveNetworkAccess");
                    // Without network access success stays false, so the upgrade block is skipped
                    // and this code is reported.
                    result = CompletionCodeEnum.FWUpdatePrinterDoesNotHaveNetworkAccess;
                }

                if (success)
                {
                    _logger?.LogInfo(LogLevel.small, $"GetFirmwareUpdateStatus returns sucess:{success} status:{fwUpdStatus} of type {fWUpdateType}");
                    string uid = CurrentDevice.Uuid;
                    // Strips the prefixes only when "uuid:" appears: "urn:uuid:1234" becomes
                    // "1234". A value without "uuid:" is used unchanged, even if it contains
                    // "urn:".
                    string uuid = uid.Contains("uuid:", StringComparison.OrdinalIgnoreCase) ? uid.Replace("urn:", "").Replace("uuid:", "") : uid;
                    
                    if (_appSettings != null)
                    {
                        // A pending-update marker left for this device is removed before the
                        // upgrade starts.
                        if ((await _commonHelper.GetSetting("FWUpdatePending_" + uuid)) != null)
                        {
                            bool bret = await _commonHelper.DeleteSetting("FWUpdatePending_" + uuid);
                            _logger?.LogInfo(LogLevel.small, $"DeleteAppSetting {"FWUpdatePending_" + uuid} returns ok:{bret}");
                        }
                    }
                    else
                    {
                        Logger?.LogError("_appSettings is null");
                    }

                    var tasks = new List<Task>();
                    // The token source cancels after suggestedTimeout seconds, so a timeout of 0
                    // lets the timeout path fire almost at once.
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(suggestedTimeout)))
                    {
                        // Delay with Timeout.Infinite ends only when the token is cancelled, and
                        // the continuation then runs. If the upgrade is in progress at that point,
                        // its info text goes to base64Result; otherwise the result becomes
                        // SucessfullUpgradeProcessNotStarted.
                        var timeoutTask = Task.Delay(Timeout.Infinite, cts.Token)
                            .ContinueWith(_ =>
                            {
                                if (this.CurrentDevice.FWUpdateInfo.UpgradeState == DeviceFirmwareUpdateInfo.UpgradeStateEnum.Progress)
                                {
                                    _sessionData.nonData.base64Result = CurrentDevice.FWUpdateInfo.Text;
                                }
                                else
                                {
                                    result = CompletionCodeEnum.SucessfullUpgradeProcessNotStarted;
                                }
                            });
                        // The continuation task is added rather than the bare delay, so WhenAny
                        // waits until the result assignment inside it has finished.
                        tasks.Add(timeoutTask);
                        Task task = Task.Run(async () =>
                        {
                            await _deviceManager.UpgradeFirmwareToLatest(this.CurrentDevice);
                        });
                        tasks.Add(task);
                        // Returns as soon as either task completes. If the timeout wins, the
                        // upgrade task is not awaited and keeps running after this method moves
                        // on.
                        await Task.WhenAny(tasks);
                        // Only a fault that has already happened when WhenAny returns clears
                        // success; an upgrade still running after the timeout is never checked.
                        if (task.IsFaulted)
                        {
                            this._logger?.LogException("PerformTriggerFwUpdate", task.Exception);
                            success = false;
                        }
                    }

                    // This branch keeps the code set when the timeout elapsed before the upgrade
                    // started, or a TimedOut value held from elsewhere.
                    if (result == CompletionCodeEnum.TimedOut || result == CompletionCodeEnum.SucessfullUpgradeProcessNotStarted)
                    {
                        _logger?.LogInfo(LogLevel.small, "kick AFU timed out");
                    }
                    else
                    {
                        this._logger?.LogInfo(LogLevel.small, $"kick AFU returned success:{success} with {fwUpdStatus.ToString()}");
                        // success holds the status-query outcome, cleared if the upgrade call
                        // faulted before the timeout.
                        if (success)
                        {
                            result = CompletionCodeEnum.Success;
                        }
                        else
                        {
                            // notAccepted comes from the status query callback and gets its own
                            // code; every other failed status maps to FWUpdateNonSucessFinalState.
                            if (fwUpdStatus == FWUpdateStatus.notAccepted)
                            {
                                result = CompletionCodeEnum.FwUpdatePutNotAcceptedByPrinter;
                            }
                            else
                            {
                                result = CompletionCodeEnum.FWUpdateNonSucessFinalState;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                this._logger?.LogException("PerformTriggerFwUpdate", ex);
                result = CompletionCodeEnum.UserCancelled;
            }

            // Status-query text takes precedence: when it is non-empty, it replaces any upgrade
            // info text the timeout continuation stored in base64Result.
            if (!string.IsNullOrWhiteSpace(treeAsText))
            {
                _sessionData.nonData.base64Result = treeAsText;
            }
            // Firmware updates always report against _sessionData; an unrecorded completion is
            // queued as not complete.
            if (!await _owsLib.SetActionCompletion(owsAction, result, this._sessionData, false))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit($"---PerformTriggerFwUpdate returns {result}");

        }
    }
}
