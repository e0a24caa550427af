/*
 * Handles printer-setup actions sent by web content and reports back how each one ended. Each
 * Perform method reads its parameters from an OwsAction and calls
 * _deviceManager.DeviceOperationService on CurrentDevice. It then maps the outcome to a
 * CompletionCodeEnum and reports it through _owsLib.SetActionCompletion, handing the action to
 * _actionCommands.AddNotComplete when that report fails. Private helpers poll the device for
 * firmware-update status and ePrint registration, and ConvertToCloudServices turns a JObject into
 * a CloudServices object. _logger may be null at every call site, IsFlowCancelled cuts the retry
 * loops short, and OwsSetupCompleted is set once the completed flag is written.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.OwsCommunication.Abstractions;
using IXVEVO.ExtensionViewModels;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.OwsContentVm
{
    using IXVEVO.OwsCommunication;

    public partial class OwsWebContentVm : BindableBase
    {
        /// <summary>
        /// Converts by serializing the JObject back to JSON text and deserializing that text as
        /// CloudServices. It returns null when the input is null, and also when either step throws,
        /// after logging the exception.
        /// </summary>
        private CloudServices ConvertToCloudServices(JObject cdmAvatarRegistration)
        {
            CloudServices services = null;

            if (cdmAvatarRegistration != null)
            {
                try
                {
                    services = JsonConvert.DeserializeObject<CloudServices>(JsonConvert.SerializeObject(cdmAvatarRegistration));
                }
                catch (Exception ex)
                {
                    _logger?.LogException("Error in json convert", ex);
                }
            }

            return services;
        }
         
        /// <summary>
        /// Runs SetFwUpdateStatusToIdle first and continues only if that returns Disabled. In that
        /// case it starts an availability check and polls the status. Any other first status makes
        /// it return false without calling either setter.
        /// </summary>
        private async Task<bool> GetFwUpdateState(Action<FWUpdateStatus> setFWUpdateStatus,
                                             Action<FWUpdateType> setFWUpdateType)
        {
            bool succeeded = false;

            // This is the last value SetFwUpdateStatusToIdle read, or its starting value Idle if
            // no read reported one.
            FWUpdateStatus fwUpdateStatus = await SetFwUpdateStatusToIdle();
            FWUpdateType fwUpdateType = FWUpdateType.NULL;
            if (fwUpdateStatus == FWUpdateStatus.Disabled)
            {
                // Initiate an FW update - so we can get the real Status
                succeeded = await _deviceManager.DeviceOperationService.InitiateCheckFWUpdateAvailibility(CurrentDevice);
                if (succeeded)
                {
                    // The 5000 ms budget is spent in 500 ms waits, and the loop runs while timeout
                    // >= 0. Trace: after 10 waits timeout is 0, so an 11th read happens; its wait
                    // drops timeout to -500 and ends the loop. That gives at most 11 reads and
                    // about 5.5 s of waiting.
                    int timeout = 5000;
                    bool done = false;
                    do
                    {
                        // Each poll overwrites succeeded, so only the final read decides whether
                        // the setters run. The lambdas write straight into the locals declared
                        // above.
                        succeeded = await _deviceManager.DeviceOperationService.GetFirmwareUpdateStatus(
                                                                                    CurrentDevice,
                                value => fwUpdateStatus = value,
                                value => fwUpdateType = value);

                        // Only Available or Idle ends polling early. Every other status, Disabled
                        // included, waits and polls again.
                        if (fwUpdateStatus == FWUpdateStatus.Available || fwUpdateStatus == FWUpdateStatus.Idle)
                        {
                            done = true;
                        }
                        else
                        {
                            await Task.Delay(500);
                            timeout -= 500;
                        }
                    }
                    while (timeout >= 0 && !done);

                    // A successful last read still passes its status to the setters after a
                    // timeout, even when that status is not Available or Idle.
                    if (succeeded)
                    {
                        setFWUpdateStatus(fwUpdateStatus);
                        setFWUpdateType(fwUpdateType);
                    }
                    else
                    {
                        _logger?.LogError("---OobeStartOwsViewModel::GetFwUpdateState failed to get FW Update status");
                    }
                }
            }

            _logger?.LogInfo(LogLevel.Debug, "---OobeStartOwsViewModel::GetFwUpdateState result = " + succeeded.ToString());
            return succeeded;
        }

        /// <summary>
        /// Reads the status and, if it is not Disabled, asks the device to reset its update state.
        /// It then reads again and, if the status is still not Disabled, resets once more without
        /// another read. The value returned is the last status read, so it never reflects that
        /// second reset. It starts as Idle, so Idle comes back if no read ever reports a value.
        /// </summary>
        private async Task<FWUpdateStatus> SetFwUpdateStatusToIdle()
        {
            FWUpdateStatus fwUpdateStatus = FWUpdateStatus.Idle;

            // Get device firmware update status
            bool succeeded = await _deviceManager.DeviceOperationService.GetFirmwareUpdateStatus(
                CurrentDevice,
                value => fwUpdateStatus = value,
                value => { });

            if (succeeded)
            {
                if (fwUpdateStatus != FWUpdateStatus.Disabled)
                {
                    // Try to force to enable FW update
                    await _deviceManager.DeviceOperationService.InitiateResetFWUpdateState(CurrentDevice);
                    _logger?.LogInfo(LogLevel.Debug, "---OobeStartOwsViewModel::SetFwUpdateStatusToIdle tried to set FWUpdateStatus to Idle");

                    // Verify Firmware Update Status
                    succeeded = await _deviceManager.DeviceOperationService.GetFirmwareUpdateStatus(
                                    CurrentDevice,
                                    value => fwUpdateStatus = value,
                                    value => { });

                    if (succeeded && fwUpdateStatus != FWUpdateStatus.Disabled)
                    {
                        // try one more time
                        await _deviceManager.DeviceOperationService.InitiateResetFWUpdateState(CurrentDevice);
                        _logger?.LogInfo(LogLevel.Debug, "---OobeStartOwsViewModel::SetFwUpdateStatusToIdle UpdateState tried to set FWUpdateStatus to Idle again");
                    }
                }
            }

            return fwUpdateStatus;
        }

        /// <summary>
        /// Starts Gen1 ePrint registration, then polls GetEprintSettings every 10 s until the
        /// printer is registered, a failure reason appears, or the time budget runs out. The result
        /// is Success, TimedOut, InsufficientPermission or LostCommunication. Only the registration
        /// state and printer id are reported, and only through the two matching setters.
        /// </summary>
        private async Task<CompletionCodeEnum> PerformEPrintRegistrationForGen1(int suggestedTimeout,
                                                            Action<EPrintRegistrationState> setEPrintRegState,
                                                            Action<string> setPrinterId,
                                                            Action<RegistrationStateReasonEnum> setStateReason)
        {
            // LostCommunication is returned when initiation fails. It is also returned when
            // polling ends on a failure reason other than ServerError or Forbidden before the
            // budget runs out.
            CompletionCodeEnum retValue = CompletionCodeEnum.LostCommunication;

            if (await _deviceManager.DeviceOperationService.InitiateEPrintRegistrationState(CurrentDevice))
            {
                // suggestedTimeout is in seconds and 90 s is the floor. Example: 120 gives 120000
                // ms, which is 12 polls; 30 gives 90000 ms, which is 9 polls. Every poll waits
                // first, so the first read comes 10 s after initiation.
                int timeout = Math.Max(90000, suggestedTimeout * 1000);

                EprintSettingsContainer ePrintSettings = null;
                EPrintRegistrationState ePrintRegState = EPrintRegistrationState.NotRegistered;
                string printerId = string.Empty;
                RegistrationStateReasonEnum regStateReason = RegistrationStateReasonEnum.None;

                bool done = false;

                do
                {
                    await Task.Delay(10000);

                    timeout -= 10000;

                    bool succeeded = await _deviceManager.DeviceOperationService.GetEprintSettings(
                                                                            CurrentDevice,
                        value => ePrintSettings = value);

                    // The locals keep the latest non-default value seen. A later read that reports
                    // NotRegistered, a blank CloudId or no reason does not erase what an earlier
                    // read found.
                    if (succeeded && ePrintSettings != null)
                    {
                        if (ePrintSettings.RegistrationState != EPrintRegistrationState.NotRegistered)
                        {
                            ePrintRegState = ePrintSettings.RegistrationState;
                        }

                        if (!string.IsNullOrWhiteSpace(ePrintSettings.CloudId))
                        {
                            printerId = ePrintSettings.CloudId;
                        }

                        if (ePrintSettings.StateReason != RegistrationStateReasonEnum.None)
                        {
                            regStateReason = ePrintSettings.StateReason;
                        }
                    }

                    // The timeout check runs before the result check, so a Registered or failure
                    // outcome on the final poll still overrides TimedOut in the same pass.
                    if (timeout <= 0)
                    {
                        done = true;
                        retValue = CompletionCodeEnum.TimedOut;
                    }

                    // A failed read leaves done unchanged, so polling simply continues until the
                    // budget expires.
                    if (succeeded)
                    {
                        // This test uses the accumulated state, so Registered seen on any earlier
                        // read also counts here.
                        if (ePrintRegState == EPrintRegistrationState.Registered)
                        {
                            done = true;
                            setEPrintRegState(ePrintRegState);
                            setPrinterId(printerId);
                            retValue = CompletionCodeEnum.Success;
                        }
                        else if (ePrintSettings!=null && (ePrintSettings.StateReason != RegistrationStateReasonEnum.None))
                        {
                            done = true;
                            _logger?.LogError("---OobeStartOwsViewModel::PerformEPrintRegistrationForGen1 failed to enable Web Services. Registration state = " + ePrintRegState.ToString() + ". Timeout = " + timeout.ToString(), true);
                            setEPrintRegState(ePrintRegState);

                            // Reasons other than ServerError and Forbidden leave retValue
                            // unchanged: LostCommunication normally, or TimedOut if the budget ran
                            // out on this same pass.
                            if (ePrintSettings.StateReason == RegistrationStateReasonEnum.ServerError)
                            {
                                retValue = CompletionCodeEnum.LostCommunication;
                            }
                            else if (ePrintSettings.StateReason == RegistrationStateReasonEnum.Forbidden)
                            {
                                retValue = CompletionCodeEnum.InsufficientPermission;
                            }
                        }
                    }
                }
                while (!done);
            }
            else
            {
                _logger?.LogError("---OobeStartOwsViewModel::PerformEPrintRegistrationForGen1 failed to initialize ePrint registration", true);
            }

            return retValue;
        }

        /// <summary>
        /// Maps the "stage" parameter, ignoring case, to an OOBE stage: "insertInk" becomes
        /// InsertInk and "loadMainTray" becomes LoadTray. It then writes that stage to the device
        /// with retries. A missing key leaves stage empty, and any other text leaves oobeName at
        /// None; both, like a null value, end as InvalidParameter.
        /// </summary>
        private async Task PerformSetSetupOOBEStage(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformSetSetupOOBEStage");

            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;

            string stage = string.Empty;
            OobeNameEnum oobeName = OobeNameEnum.None;

            if (owsAction.Params.ContainsKey("stage"))
            {
                stage = owsAction.Params["stage"]?.ToString();
            }

            _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformSetSetupOOBEStage param = " + (stage ?? "null"));

            if (stage != null)
            {
                if (string.Equals(stage, "insertInk", StringComparison.OrdinalIgnoreCase))
                {
                    oobeName = OobeNameEnum.InsertInk;
                }
                else if (string.Equals(stage, "loadMainTray", StringComparison.OrdinalIgnoreCase))
                {
                    oobeName = OobeNameEnum.LoadTray;
                }

                if (oobeName != OobeNameEnum.None)
                {
                    try
                    {
                        int retries = 5;
                        bool succeeded = false;

                        // Pre-decrementing from 5 allows up to 5 attempts (4, 3, 2, 1, 0). A
                        // failed call is retried at once, with no delay.
                        while (!succeeded && --retries >= 0 && !IsFlowCancelled)
                        {
                            if (await _deviceManager.DeviceOperationService.SetSetupOobeStage(CurrentDevice, oobeName))
                            {
                                result = CompletionCodeEnum.Success;
                                succeeded = true;
                            }
                        }

                        // Stopping because IsFlowCancelled turned true also lands here, so it
                        // reports LostCommunication, not UserCancelled.
                        if (!succeeded)
                        {
                            result = CompletionCodeEnum.LostCommunication;
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        _logger?.LogException("PerformSetSetupOOBEStage", ex);
                        result = CompletionCodeEnum.UserCancelled;
                    }
                }
                else
                {
                    result = CompletionCodeEnum.InvalidParameter;
                }
            }
            else
            {
                result = CompletionCodeEnum.InvalidParameter;
            }

            // The completion goes out with _sessionData. If sending fails, the action and its
            // result are handed to _actionCommands so they are not lost.
            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit($"---PerformSetSetupOOBEStage returns {result}");
        }

        /// <summary>
        /// Decides by the printer's pen-alignment mode. For Manual or ColorOnly it marks
        /// calibration Done, unless calibration is Absent (CommandNotSupported) or already Done
        /// (CannotBeDoneAgainAlreadyPerformed). Auto yields CommandNotSupported, and any other mode
        /// yields CommandFailedUnknownFailure.
        /// </summary>
        private async Task PerformCalibratePrinter(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformCalibratePrinter");

            CompletionCodeEnum result = CompletionCodeEnum.LostCommunication;
            PenAlignmentMode alignMode = await _deviceManager.DeviceOperationService.GetPenAlignmentMode(CurrentDevice);

            if (alignMode == PenAlignmentMode.Manual ||
                alignMode == PenAlignmentMode.ColorOnly)
            {
                PenCalibrationState calState = await _deviceManager.DeviceOperationService.GetCalibrationState(CurrentDevice);
                if (calState != PenCalibrationState.Absent)
                {
                    if (calState == PenCalibrationState.Done)
                    {
                        result = CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed;
                    }
                    else
                    {
                        try
                        {
                            // No result of this call is inspected. Success is reported whenever it
                            // finishes without throwing.
                            await _deviceManager.DeviceOperationService.SetCalibrationState(CurrentDevice, PenCalibrationState.Done);

                            result = CompletionCodeEnum.Success;
                        }
                        catch (OperationCanceledException ex)
                        {
                            _logger?.LogException("PerformCalibratePrinter", ex);
                            result = CompletionCodeEnum.UserCancelled;
                        }
                    }
                }
                else
                {
                    result = CompletionCodeEnum.CommandNotSupported;
                }
            }
            else if (alignMode == PenAlignmentMode.Auto)
            {
                result = CompletionCodeEnum.CommandNotSupported;
            }
            else
            {
                result = CompletionCodeEnum.CommandFailedUnknownFailure;
            }

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformCalibratePrinter");
        }

        /// <summary>
        /// Reads the LEDM status and alerts and looks for a SkipPrintHeadAlignAvailable alert on
        /// the ProductStatusDyn resource that offers an OkContinue user action. It acknowledges
        /// that alert with OkContinue. When no such alert exists, the result stays
        /// InvalidParameter.
        /// </summary>
        private async Task PerformSkipCalibration(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformSkipCalibrationePrinter");

            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;

            // Get device fw ledm/status
            List<ProductStatus> productStatusList = null;
            ProductAlertTable alertTable = null;
            bool operationSucceeded = await _deviceManager.DeviceOperationService.GetLedmStatusAndAlerts(
                CurrentDevice,
                value => productStatusList = value,
                value => alertTable = value);

            // operationSucceeded is never read. A failed fetch shows up here only as a null or
            // empty alert table.
            if (alertTable != null && alertTable.ProductAlertsList != null && alertTable.ProductAlertsList.Count > 0)
            {
                foreach (ProductAlert productAlert in alertTable.ProductAlertsList)
                {
                    if (productAlert.ProductStatusAlertId == ProductStatusAlertIDEnum.SkipPrintHeadAlignAvailable &&
                       productAlert.ResourceType == WellKnownResources.ProductStatusDyn.ResourceType &&
                       productAlert.AlertDetailsTypesList != null &&
                       productAlert.AlertDetailsTypesList.Count >= 1 &&
                       productAlert.AlertDetailsTypesList.Contains(AlertDetailTypeEnum.AlertDetailUserActionType) &&
                       productAlert.ProductAlertDetails.AlertDetailUserActionType != null &&
                       productAlert.ProductAlertDetails.AlertDetailUserActionType.Count >= 1)
                    {
                        // The break below leaves only this inner loop, so each matching alert is
                        // acknowledged and the last one's outcome becomes the result.
                        foreach (UserAction userAction in productAlert.ProductAlertDetails.AlertDetailUserActionType)
                        {
                            if (userAction == UserAction.OkContinue)
                            {
                                if (await AcknowledgeStatusAlert(productAlert, userAction))
                                {
                                    result = CompletionCodeEnum.Success;
                                }
                                else
                                {
                                    result = CompletionCodeEnum.LostCommunication;
                                }
                                // Breaking right away also stops this enumeration after
                                // AcknowledgeStatusAlert has swapped in a new action list on the
                                // same alert.
                                break;
                            }
                        }
                    }
                }
            }

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformSkipCalibration");
        }

        /// <summary>
        /// Replaces the alert's user-action list with a one-item list holding the chosen action,
        /// which changes the caller's alert object, and sends that alert as the acknowledgment. It
        /// returns false for a null alert or when the send is cancelled.
        /// </summary>
        private async Task<bool> AcknowledgeStatusAlert(ProductAlert productAlert, UserAction userAction)
        {
            bool succeeded = false;

            if (productAlert != null)
            {
                List<UserAction> userActionList = new List<UserAction>();
                userActionList.Add(userAction);
                productAlert.ProductAlertDetails.AlertDetailUserActionType = userActionList;
                try
                {
                    succeeded = await _deviceManager.DeviceOperationService.SendAlertActionAcknowledgment(CurrentDevice, productAlert);
                }
                catch (OperationCanceledException ex)
                {
                    _logger?.LogException("", ex);
                }

                string str = string.Format("AcknowledgeStatusAlert: {0}, {1} - bSucceeded: {2}",
                                productAlert.ProductStatusAlertId.ToString(),
                                userAction.ToString(),
                                succeeded.ToString());
                _logger?.LogInfo(LogLevel.Info, str);
            }

            return succeeded;
        }

        /// <summary>
        /// Writes the setup-completed flag taken from the "completed" parameter, trying up to 5
        /// times. Success also sets OwsSetupCompleted to true, whatever flag value was written.
        /// fromUserSession picks which session data carries the completion.
        /// </summary>
        private async Task PerformSetOWSSetupCompletedFlag(OwsAction owsAction, bool fromUserSession = false)
        {
            _logger?.LogEnter("---PerformSetOWSSetupCompletedFlag");

            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;

            string completedParam = string.Empty;
            bool oobeCompleted = false;

            if (owsAction.Params.ContainsKey("completed"))
            {
                completedParam = owsAction.Params["completed"]?.ToString();
            }

            _logger?.LogInfo(LogLevel.Info, "--- PerformSetOWSSetupCompletedFlag param = " + (completedParam ?? "null"));

            // Only "true" (ignoring case) sets the flag. A missing key gives an empty string and
            // any other text keeps false, so both still write false rather than failing as
            // InvalidParameter.
            if (completedParam != null)
            {
                if (string.Equals(completedParam, "true", StringComparison.OrdinalIgnoreCase))
                {
                    oobeCompleted = true;
                }
                else if (string.Equals(completedParam, "false", StringComparison.OrdinalIgnoreCase))
                {
                    oobeCompleted = false;
                }

                try
                {
                    int retries = 5;
                    bool succeeded = false;

                    while (!succeeded && --retries >= 0 && !IsFlowCancelled)
                    {
                        // With no developer settings, or IsSkipOwsCompleted set, all 5 passes skip
                        // the device call and the result becomes LostCommunication.
                        if (_developerSettings!=null && !_developerSettings.IsSkipOwsCompleted)
                        {
                            if (await _deviceManager.DeviceOperationService.SetOwsOobeCompleted(CurrentDevice, oobeCompleted))
                            {
                                result = CompletionCodeEnum.Success;
                                OwsSetupCompleted = true;
                                succeeded = true;
                            }
                        }
                    }

                    if (!succeeded)
                    {
                        result = CompletionCodeEnum.LostCommunication;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    _logger?.LogException("SetOWSSetupCompletedFlag", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }
            }
            else
            {
                result = CompletionCodeEnum.InvalidParameter;
            }

            bool succeededInSendCompletedCode = false;

            // A user-session action is completed with _userSessionData and the extra true
            // argument; every other action uses _sessionData.
            if (fromUserSession)
            {
                succeededInSendCompletedCode = await _owsLib.SetActionCompletion(owsAction, result, _userSessionData, true);
            }
            else
            {
                succeededInSendCompletedCode = await _owsLib.SetActionCompletion(owsAction, result, _sessionData); 
            }

            if (!succeededInSendCompletedCode)
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---SetOWSSetupompletedFlag");
        }

        /// <summary>
        /// Sets the country/region and then the language, each only when its parameter is
        /// non-blank. If the first call fails and PrinterEWSPassword is Set, that value gets two
        /// more tries, so at most three calls.
        /// </summary>
        private async Task PerformSetLocale(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformSetLocale");

            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;

            string oobeCountryToSet = string.Empty;
            string oobeLanguageToSet = string.Empty;

            try
            {
                bool succeeded = false;
                if (owsAction.Params.ContainsKey("country"))
                {
                    oobeCountryToSet = owsAction.Params["country"]?.ToString();
                }

                _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformSetLocale param = " + (oobeCountryToSet ?? "null"));

                if (owsAction.Params.ContainsKey("language"))
                {
                    oobeLanguageToSet = owsAction.Params["language"]?.ToString();
                }

                _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformSetLocale param = " + (oobeLanguageToSet ?? "null"));

                if (!string.IsNullOrWhiteSpace(oobeCountryToSet))
                {
                    succeeded = await _deviceManager.DeviceOperationService.SetCountryAndRegionName(CurrentDevice, oobeCountryToSet);
                    // Without a set EWS password a failed call is not retried.
                    if (!succeeded && PrinterEWSPassword == PasswordStatusEnum.Set)
                    {
                        int reps = 2;
                        while (!succeeded && reps > 0)
                        {
                            succeeded = await _deviceManager.DeviceOperationService.SetCountryAndRegionName(CurrentDevice, oobeCountryToSet);
                            reps--;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(oobeLanguageToSet))
                {
                    succeeded = await _deviceManager.DeviceOperationService.SetDeviceLanguage(CurrentDevice, oobeLanguageToSet);
                    if (!succeeded && PrinterEWSPassword == PasswordStatusEnum.Set)
                    {
                        int reps = 2;
                        while (!succeeded && reps > 0)
                        {
                            succeeded = await _deviceManager.DeviceOperationService.SetDeviceLanguage(CurrentDevice, oobeLanguageToSet);
                            reps--;
                        }
                    }
                }

                // succeeded holds only the last attempted setting. Trace: country fails and
                // language succeeds gives Success, and with neither parameter given it stays false
                // and gives LostCommunication.
                if (succeeded)
                {
                    result = CompletionCodeEnum.Success;
                }
                else
                {
                    result = CompletionCodeEnum.LostCommunication;
                }
            }
            catch (OperationCanceledException ex)
            {
                _logger?.LogException("PerformSetLocale", ex);
                result = CompletionCodeEnum.UserCancelled;
            }

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformSetLocale");
        }
    }
}
