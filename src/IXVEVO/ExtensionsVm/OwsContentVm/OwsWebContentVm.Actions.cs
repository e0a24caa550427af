/*
 * Handles actions sent by the online web services session. Each handler reads its parameters with
 * Param, works on the web frame, the device or the session data, and then reports a completion
 * code through ReportCompletion. Data gathered here, such as supplies, supported locales and
 * requested activities, is written into _sessionData before the report, so it is passed to
 * SetActionCompletion along with the result. When that call returns false, the action and its
 * result are recorded with _actionCommands.AddNotComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.OwsCommunication;
using Newtonsoft.Json.Linq;
using OwsConventions = IXVEVO.OwsCommunication.Abstractions.Conventions;

namespace IXVEVO.ExtensionsVm.OwsContentVm
{
    public partial class OwsWebContentVm : BindableBase
    {
        /// <summary>
        /// The device's Uuid is added after this prefix, so each printer has its own pending-update
        /// setting.
        /// </summary>
        private const string FwUpdatePendingSetting = "FWUpdatePending_";

        /// <summary>
        /// Shows the session's page (url) in the web frame.
        /// </summary>
        private async Task PerformStartWebFrame(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformStartWebFrame");
            var url = Param(owsAction, OwsConventions.OWS_KEY_URL);
            // The result stays InvalidParameter when url is missing or is not absolute and
            // well-formed. For example, a relative "setup/page" fails the check and the frame is
            // not shown.
            var result = CompletionCodeEnum.InvalidParameter;
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                NavigateUri = url;
                ShowWebFrame = true;
                result = CompletionCodeEnum.Success;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformStartWebFrame returns {result}");
        }

        private async Task PerformStopWebFrame(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformStopWebFrame");
            // Hiding the frame needs no parameters and always reports Success.
            ShowWebFrame = false;
            await ReportCompletion(owsAction, CompletionCodeEnum.Success);
            _logger?.LogExit("---PerformStopWebFrame");
        }

        /// <summary>
        /// Sends the printer's supplies (Base64) with the session, for the ink subscription offer.
        /// </summary>
        private async Task PerformGetInstantInkSuppliesInfo(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformGetInstantInkSuppliesInfo");
            var supplies = await _deviceManager.DeviceOperationService.GetConsumableConfigDynAsText(CurrentDevice);
            // LostCommunication is reported when the device returns null, empty or whitespace-only
            // text.
            var result = CompletionCodeEnum.LostCommunication;
            if (!string.IsNullOrWhiteSpace(supplies))
            {
                // The supplies are stored Base64-encoded in the session's device data, so they go
                // out with the completion report below.
                _sessionData.device.suppliesInfo = Converters.ToBase64String(supplies);
                result = CompletionCodeEnum.Success;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformGetInstantInkSuppliesInfo returns {result}");
        }

        /// <summary>
        /// Registers the printer with the web services; its cloud id goes to the device.
        /// </summary>
        private async Task PerformEnableWebServices(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformEnableWebServices");
            // A missing or non-numeric timeout is ignored by TryParse and leaves timeout at 0.
            int.TryParse(Param(owsAction, OwsConventions.OWS_KEY_TIMEOUT), out var timeout);
            CompletionCodeEnum result;
            try
            {
                // The first and third callbacks only log. The second stores the printer id on
                // CurrentDevice.
                result = await PerformEPrintRegistrationForGen1(timeout,
                    state => _logger?.LogInfo(LogLevel.Info, $"---PerformEnableWebServices registration {state}"),
                    printerId => CurrentDevice.PrinterCloudId = printerId,
                    reason => _logger?.LogInfo(LogLevel.Info, $"---PerformEnableWebServices reason {reason}"));
            }
            catch (OperationCanceledException ex)
            {
                _logger?.LogException("PerformEnableWebServices", ex);
                // Only cancellation is caught and reported as UserCancelled. Any other exception
                // leaves the method before ReportCompletion runs.
                result = CompletionCodeEnum.UserCancelled;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformEnableWebServices returns {result}");
        }

        private async Task PerformLaunchWebBrowser(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformLaunchWebBrowser");
            var url = Param(owsAction, OwsConventions.OWS_KEY_URL);
            var result = CompletionCodeEnum.InvalidParameter;
            // Without a launcher the result stays InvalidParameter. A launch that returns false
            // gives CommandFailedUnknownFailure.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute) && _launcher != null)
            {
                result = _launcher.Launch(url) ? CompletionCodeEnum.Success : CompletionCodeEnum.CommandFailedUnknownFailure;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformLaunchWebBrowser returns {result}");
        }

        /// <summary>
        /// Sends the countries and the languages the printer can be set to, as far as the action
        /// includes them, with the session.
        /// </summary>
        private async Task PerformGetSupportedLocales(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformGetSupportedLocales");
            List<string> countries = null;
            List<string> languages = null;
            var result = CompletionCodeEnum.LostCommunication;
            // Both lists are filled through callbacks. If the device call returns false, nothing
            // is added to the session and LostCommunication is reported.
            if (await _deviceManager.DeviceOperationService.GetSupportedLocales(CurrentDevice, value => countries = value, value => languages = value))
            {
                var locales = new JObject();
                // Countries are left out only when the flag equals "False", ignoring case. A
                // missing flag includes them: "false" omits them, while null or "true" includes
                // them.
                if (!string.Equals(Param(owsAction, OwsConventions.OWS_KEY_INCLUDE_COUNTRIES), bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    // A null list from the device becomes an empty JSON array.
                    locales[OwsConventions.OWS_KEY_INCLUDE_COUNTRY] = new JArray(countries ?? new List<string>());
                }
                if (!string.Equals(Param(owsAction, OwsConventions.OWS_KEY_INCLUDE_LANGUAGES), bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    locales[OwsConventions.OWS_KEY_INCLUDE_LANGUAGE] = new JArray(languages ?? new List<string>());
                }
                // The object is serialized without indentation and stored as a string in the
                // session's device data.
                _sessionData.device.supportedLocales = locales.ToString(Newtonsoft.Json.Formatting.None);
                result = CompletionCodeEnum.Success;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformGetSupportedLocales returns {result}");
        }

        /// <summary>
        /// Leaves the setup after a firmware update was started; while the printer still has an
        /// update to install, the update is kept as pending for the printer.
        /// </summary>
        private async Task PerformExitPostFwUpdate(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformExitPostFwUpdate");
            var status = FWUpdateStatus.none;
            // The status comes through the first callback, and the second callback is ignored. The
            // pending flag is saved only when the query succeeds and the status is Available.
            if (await GetFwUpdateState(value => status = value, value => { }) && status == FWUpdateStatus.Available)
            {
                await _commonHelper.SaveSetting(FwUpdatePendingSetting + CurrentDevice.Uuid, bool.TrueString);
            }
            // ExitOobeSetup is set and Success is reported whatever the update state is.
            ExitOobeSetup = true;
            await ReportCompletion(owsAction, CompletionCodeEnum.Success);
            _logger?.LogExit($"---PerformExitPostFwUpdate update {status}");
        }

        /// <summary>
        /// Keeps what the session asks to be done after it (activities: each with whether to do
        /// it); a first print document (url) is fetched. With neither a first print nor printing from
        /// other devices asked for, the invitation to print is skipped.
        /// </summary>
        private async Task PerformPostOwsActivities(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformPostOwsActivities");
            var result = CompletionCodeEnum.InvalidParameter;
            object activities = null;
            // Activities must be a JSON object. If it is absent or of another type, the result is
            // InvalidParameter and nothing changes.
            if (owsAction.Params.TryGetValue(OwsConventions.OWS_KEY_ACTIVITIES, out activities) && activities is JObject asked)
            {
                foreach (var activity in asked.Properties())
                {
                    // Only a JSON boolean true counts; a string "true" or a number is stored as
                    // false. Entries are written by name, so a later call overwrites the names it
                    // resends and keeps the others.
                    PostOwsActivities[activity.Name] = activity.Value.Type == JTokenType.Boolean && (bool)activity.Value;
                }
                var url = Param(owsAction, OwsConventions.OWS_KEY_URL);
                // The download starts only when firstPrint was asked for and url is absolute.
                if (Asked(OwsActivities.firstPrint) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    await _owsLib.StartDownloadOfFirstPrintDoc(url);
                }
                // For example, firstPrint=false with printFromOtherDevices=true gives
                // SkipInvitePrint false. The invitation is skipped only when both are missing or
                // false.
                SkipInvitePrint = !Asked(OwsActivities.firstPrint) && !Asked(OwsActivities.printFromOtherDevices);
                result = CompletionCodeEnum.Success;
            }
            await ReportCompletion(owsAction, result);
            _logger?.LogExit($"---PerformPostOwsActivities {string.Join(",", PostOwsActivities.Select(a => a.Key + "=" + a.Value))}");
        }

        private bool Asked(OwsActivities activity)
        {
            // The key is the enum member's name. A missing key counts as not asked.
            return PostOwsActivities.TryGetValue(activity.ToString(), out var asked) && asked;
        }

        /// <summary>
        /// Gives the session the user's tokens (the setup session's, or the user session's).
        /// </summary>
        private Task<bool> PerformPutUserToken(OwsUserData user, bool fromUserSession)
        {
            // The user is wrapped in an object whose one property is user. The patch goes to the
            // user session's URL or to the install session's URL.
            return _owsLib.UpdateOwsSession(fromUserSession ? _owsLib.UserUrlForPatch : _owsLib.InstallSessionUrl, _owsLib.GetJsonString(new { user }));
        }

        /// <summary>
        /// Puts the printer's claim postcard into the session's printer part.
        /// </summary>
        private Task<bool> GetPostcard(OwsDeviceData device)
        {
            // The postcard is written into the given device data by the callback, and the returned
            // bool is the device call's result.
            return _deviceManager.DeviceOperationService.GetClaimPostcard(CurrentDevice, value => device.claimPostcard = value);
        }

        /// <summary>
        /// Shows the page the web flow goes on with, told the action's result.
        /// </summary>
        private Task UpdateWebview(string url, CompletionCodeEnum result)
        {
            // A URL that is not absolute leaves NavigateUri unchanged.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                // The result is added as a numeric query value. "page?x=1" gets "&" before the
                // key, while "page" gets "?".
                NavigateUri = $"{url}{(url.Contains("?") ? "&" : "?")}{OwsConventions.OWS_KEY_COMPLETIONCODE}={(int)result}";
            }
            return Task.CompletedTask;
        }

        private async Task ReportCompletion(OwsAction owsAction, CompletionCodeEnum result)
        {
            // When SetActionCompletion returns false, the action and its result are recorded
            // through AddNotComplete.
            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
        }

        private static string Param(OwsAction owsAction, string key)
        {
            // Returns null when the key is absent or its value is null. Any other value is turned
            // into text with ToString.
            return owsAction.Params.TryGetValue(key, out var value) ? value?.ToString() : null;
        }
    }
}
