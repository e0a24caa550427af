namespace IXVEVO.ExtensionsVm.OwsContentVm
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using IXVEVO.ExtensionViewModels.CommonUi;
    using IXVEVO.ExtensionsVm.Conventions;
    using IXVEVO.Jarvis.DeviceSvcs;
    using IXVEVO.Jarvis.DeviceSvcs.Definitions;
    using IXVEVO.Jarvis.Logger;
    using IXVEVO.Jarvis.Storage;
    using IXVEVO.OwsCommunication;
    using IXVEVO.OwsCommunication.Abstractions;
    using Task = System.Threading.Tasks.Task;

    public partial class OwsWebContentVm : BindableBase
    {
        /// <summary>
        /// PerformGetOobeStatusWithTimeout
        /// performs a get of OobeStatus to the DeviceManager with a timeout.
        /// Waits for the action to be performed or for the timeout to be exceeded.
        /// </summary>
        /// <returns>CompletionCodeEnum</returns>
        private async Task<CompletionCodeEnum> PerformGetOobeStatusWithTimeout(string sessionUri, OwsAction owsAction, string onChange)
        {
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            // A missing or blank onChange leaves the result as InvalidParameter without touching
            // the device.
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                // With 10 attempts and a 100 ms pause after each empty read except the last, a
                // device that keeps returning nothing is given up on after about 900 ms.
                int retries = 10;
                bool succeeded = false;
                bool done = false;
                bool retry = false;
                string oobeStatusString = null;

                while (!done && !IsFlowCancelled)
                {
                    oobeStatusString = await _deviceManager.DeviceOperationService.GetOobeStatusAsText(CurrentDevice);
                    if (!string.IsNullOrWhiteSpace(oobeStatusString))
                    {
                        succeeded = true;
                    }
                    else
                    {
                        succeeded = false;
                        // Retries are only consumed by empty reads; an unchanged status in
                        // onChange mode loops again without using up this count.
                        if (--retries > 0)
                        {
                            retry = true;
                            await Task.Delay(100);
                        }
                        else
                        {
                            retry = false;
                        }
                    }

                    if (succeeded)
                    {
                        if (onChange.ToLower() == "true")
                        {
                            // In onChange mode the call only completes when the status differs
                            // from the last one recorded. The very first read has no previous
                            // value to compare against, so it is stored below and the loop keeps
                            // waiting for a later change.
                            if (!string.IsNullOrWhiteSpace(_lastOobeStatusAsText) && _lastOobeStatusAsText != oobeStatusString)
                            {
                                _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetOobeStatus succeeded and is different, so done", true);
                                _lastOobeStatusAsText = oobeStatusString;
                                // The stored status is Base64-encoded before it goes into the
                                // session data reported back to the service.
                                _sessionData.device.oobeStatus = Converters.ToBase64String(oobeStatusString);
                                result = CompletionCodeEnum.Success;
                                done = true;
                            }
                            else
                            {
                                _logger?.LogInfo(LogLevel.Info, "---PerformGetOobeStatusWithTimeout succeeded but is same ");
                                // don't exit flows if results are the same
                                done = false;

                                // there are no remaining actions on the Ows server so if no cahnges we are done
                                if (_noRemainingActions)
                                {
                                    // Once the service has no remaining actions, an unchanged
                                    // status ends the loop, but the result stays InvalidParameter
                                    // rather than Success.
                                    done = true;
                                }

                                if (string.IsNullOrWhiteSpace(_lastOobeStatusAsText))
                                {
                                    _logger?.LogError("---PerformGetOobeStatusWithTimeout succeeded but _lastOobeStatusAsText was null ");
                                    _lastOobeStatusAsText = oobeStatusString;
                                }

                                // waiting for changes, so just add the command again
                                if (ExitOobeSetup == false && _noRemainingActions == false)
                                {
                                    // now add back the command
                                    await AddCommandsToPendingActions(sessionUri);
                                }
                                // An unchanged status is polled again once per second until it
                                // changes, the flow is cancelled or no actions remain.
                                await Task.Delay(1000);
                            }
                        }
                        else
                        {
                            _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetOobeStatusWithTimeout succeeded and onChange is False, so done", true);
                            _lastOobeStatusAsText = oobeStatusString;
                            _sessionData.device.oobeStatus = Converters.ToBase64String(oobeStatusString);
                            result = CompletionCodeEnum.Success;
                            done = true;
                        }
                    }
                    else if (retry)
                    {
                        _logger?.LogInfo(LogLevel.Info, "---PerformGetOobeStatusWithTimeout failed, retrying");
                    }
                    else
                    {
                        _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetOobeStatusWithTimeout failed, so done", true);
                        result = CompletionCodeEnum.LostCommunication;
                        done = true;
                    }
                }
            }
            _logger?.LogExit($"---PerformGetOobeStatusWithTimeout returns {result}");
            return result;
        }

        /// <summary>
        /// PerformConfigAutoFwUpdate
        /// configures auto Fw update device
        /// </summary>
        private async Task PerformConfigAutoFwUpdate(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformConfigAutoFwUpdate");
            string autoUpdateOption = string.Empty;
            EnableDisableEnum autoFWUpdateCheckEnum = default(EnableDisableEnum);
            EnableDisableEnum autoFWDownloadAndInstallEnum = default(EnableDisableEnum);

            if (owsAction.Params.ContainsKey("option"))
            {
                autoUpdateOption = owsAction.Params["option"]?.ToString();
            }

            // Only "notify" and "yes" are recognised, compared without regard to case; any other
            // value, a missing option or a null option turns both the update check and automatic
            // install off.
            if (autoUpdateOption != null && string.Equals(autoUpdateOption, "notify", StringComparison.OrdinalIgnoreCase)) // notify
            {
                autoFWUpdateCheckEnum = EnableDisableEnum.Enabled;
                autoFWDownloadAndInstallEnum = EnableDisableEnum.Disabled;
            }
            else if (autoUpdateOption != null && string.Equals(autoUpdateOption, "yes", StringComparison.OrdinalIgnoreCase)) // yes
            {
                autoFWUpdateCheckEnum = EnableDisableEnum.Enabled;
                autoFWDownloadAndInstallEnum = EnableDisableEnum.Enabled;
            }
            else
            {
                autoFWUpdateCheckEnum = (EnableDisableEnum.Disabled); // no - default
                autoFWDownloadAndInstallEnum = (EnableDisableEnum.Disabled); // no - default
            }
            _logger?.LogInfo(LogLevel.Info, "---PerformConfigAutoFwUpdate call SetFWUpdateAutoCheckAndAutoUpdate");
            bool okToContinue = false;

            // The device is configured when the session does not already show the check as
            // "enabled", or when the service expects a result. If the check is already enabled and
            // no result URL is given, nothing is sent to the device.
            if (_sessionData.nonData.autoFWUpdateCheck != "enabled")
            {
                okToContinue = true;
            }

            if (!string.IsNullOrWhiteSpace(owsAction.resultUrl))
            {
                okToContinue = true;
            }

            if (okToContinue)
            {
                CompletionCodeEnum result;
                try
                {
                    if (await _deviceManager.DeviceOperationService.SetFWUpdateAutoCheckAndAutoUpdate(CurrentDevice, autoFWUpdateCheckEnum, autoFWDownloadAndInstallEnum))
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
                    _logger?.LogException("PerformConfigAutoFwUpdate", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }
                // Completion is reported only when a result URL is present. A report that fails is
                // kept in the not-complete list.
                if (!string.IsNullOrWhiteSpace(owsAction.resultUrl))
                {
                    _logger?.LogInfo(LogLevel.Info, $"---PerformConfigAutoFwUpdate call SetActionCompletion {result}");
                    if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
                    {
                        _actionCommands.AddNotComplete(owsAction, result);
                    }
                }
                // Cancellation is rethrown only after the completion has been reported, so the
                // service still learns that the action was cancelled.
                if (result == CompletionCodeEnum.UserCancelled)
                {
                    throw new OperationCanceledException("User cancelled");
                }
            }
            else
            {
                _logger?.LogInfo(LogLevel.Info, "okToContinue is false autoFWUpdateCheck:" + _sessionData.nonData.autoFWUpdateCheck, true);
            }
            _logger?.LogExit("---PerformConfigAutoFwUpdate");
        }

        /// <summary>
        /// PerformSetInkSubscriptionDeclare
        /// declares user's willingness to subscribe to Instant Ink service
        /// </summary>
        private async Task PerformSetInkSubscriptionDeclare(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformSetInkSubscriptionDeclare");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string declare = string.Empty;
            InstantInkOfferStatusEnum instantInkOfferStatus = default(InstantInkOfferStatusEnum);

            if (owsAction.Params.ContainsKey("declare"))
            {
                declare = owsAction.Params["declare"]?.ToString();
            }
            _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand SetInkSubscriptionDeclare param = " + declare);
            // An unrecognised or missing declare value leaves the status at the enum default, and
            // that default is still sent to the device.
            if (declare != null)
            {
                if (string.Equals(declare, "declaredtoenroll", StringComparison.OrdinalIgnoreCase))
                {
                    instantInkOfferStatus = InstantInkOfferStatusEnum.Accepted; // the actual name is Accepted since that is the same as what we call it
                }
                else if (string.Equals(declare, "declaredtooptout", StringComparison.OrdinalIgnoreCase))
                {
                    instantInkOfferStatus = InstantInkOfferStatusEnum.Declined;  // the actual name is Declined since that is the same as what we call it
                }
                else if (string.Equals(declare, "overridden", StringComparison.OrdinalIgnoreCase))
                {
                    instantInkOfferStatus = InstantInkOfferStatusEnum.NotOffered; // this is overriden or Skipped. The actual name is NotOffered since we don't prompt the user..
                }
            }

            try
            {
                int retries = 5;
                bool succeeded = false;

                // Up to 5 immediate attempts are made with no delay between them; the loop stops
                // early on success or when the flow is cancelled.
                while (!succeeded && retries-- > 0 && !IsFlowCancelled)
                {
                    if (await _deviceManager.DeviceOperationService.SetConsumerSubscriptionDeclaration(CurrentDevice, instantInkOfferStatus))
                    {
                        result = CompletionCodeEnum.Success;
                        succeeded = true;
                    }
                }
                // Running out of attempts, or stopping early because the flow was cancelled, is
                // reported as LostCommunication.
                if (!succeeded)
                {
                    result = CompletionCodeEnum.LostCommunication;
                }
            }
            catch (OperationCanceledException ex)
            {
                _logger?.LogException("PerformSetInkSubscriptionDeclare", ex);
                result = CompletionCodeEnum.UserCancelled;
            }
            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformSetInkSubscriptionDeclare");
        }
        /// <summary>
        /// PerformGetProductStatus
        /// gets the product status.dyn. We will get GetProductStatusDyn again
        /// after the credential is saved and sent back to the DeviceManager if
        /// we have not previously gotten it.
        /// The webpage will send an OWS GetProductStatus action with a callback GetProductStatus action
        /// The OWS lib will queue the GetProductStatus action and then the callback GetProductStatus action.
        /// This VM will get the GetProductStatus and then call to get GetProductStatus again
        /// If the request is to get on change, we will poll the device on a 30 second basis so
        /// that we can notify the user of updated information from the device as soon as possible.
        /// As such we record the last GetProductStatus string. If it changes we will call back the last
        /// GetProductStatus. When we get ready to send an action command we queue it up if we are in a
        /// change notification loop.
        /// We will not mind if we lose communication with the webpage,
        /// Since the webpage will go away and this VM will set itself to be Disposed
        /// when the webpage is unloaded.
        /// </summary>
        private async Task PerformGetProductStatus(string sessionUri, OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformGetProductStatus");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            string onChange = string.Empty;
            if (owsAction.Params.ContainsKey("onChange"))
            {
                onChange = owsAction.Params["onChange"]?.ToString();
            }
            _logger?.LogInfo(LogLevel.Info, "---PerformGetProductStatus param = " + onChange);
            int timeout = -1;
            if (owsAction.Params.ContainsKey("timeout"))
            {
                // Convert.ToInt32 of a null string gives 0, which falls into the unlimited wait
                // below; text that is not a number throws FormatException here.
                timeout = Convert.ToInt32(owsAction.Params["timeout"]?.ToString());
            }
            _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus param = {timeout}");

            /*
             * Start and count the occurrances of a 30 second timer only for onChange == true
             * This is used to keep the connection alive AND to let use know the extension is still there and actively providing information to user
             * If there isn't a polling of OwsActions for 30 seconds then we will receive http errors/timeouts
             */
            if (onChange.ToLower() == "true")
            {
                if (_getActionsTimer == null)
                {
                    // The first callback fires after 30000 ms and then every 30000 ms, matching
                    // the 30 second polling window described above.
                    _getActionsTimer = new System.Threading.Timer(_timerDelegate, null, 30000, 30000);
                    _timerCount = 1;
                    _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus _getActionsTimer start _timerCount = {_timerCount}");
                }
                else
                {
                    _timerCount += 1;
                    _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus _getActionsTimer incremented _timerCount = {_timerCount}");
                }
            }

            bool gotActions = true;
            try
            {
                // The work is started here and then waited on synchronously; a non-positive
                // timeout waits without limit, otherwise for that many seconds. When the wait
                // times out the task keeps running in the background while this method goes on to
                // report completion.
                var res = PerformGetProductStatusWithTimeout(sessionUri, owsAction, onChange);
                if (timeout <= 0)
                {
                    gotActions = res.Wait(-1);
                }
                else
                {
                    gotActions = res.Wait(new TimeSpan(0, 0, timeout));
                }
                if (gotActions)
                {
                    result = res.Result;
                }
            }
            catch (OperationCanceledException e)
            {
                gotActions = false;
                _logger?.LogException("---PerformGetProductStatus OperationCanceledException:", e);
            }
            catch (AggregateException e)
            {
                gotActions = false;
                _logger?.LogException("---PerformGetProductStatus AggregateException:", e);
            }

            if (!gotActions)
            {
                // A timed-out or cancelled wait is reported as CannotBeDoneAgainAlreadyPerformed
                // rather than as a communication failure.
                result = CompletionCodeEnum.CannotBeDoneAgainAlreadyPerformed;
            }
            // InvalidParameter left over at this point means the inner call saw an empty onChange
            // or the flow was cancelled before any status was read, so it is reported to the
            // service as LostCommunication.
            if (result == CompletionCodeEnum.InvalidParameter)
            {
                result = CompletionCodeEnum.LostCommunication;
            }
            _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus returned {result}");

            /*
             * Decrement the count of outstanding 30 second timers
             */
            if (onChange.ToLower() == "true")
            {
                _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus _getActionsTimer _timerCount = {_timerCount}");
                // A count of 1 or less means this is the last outstanding onChange request, so the
                // timer is stopped and cleared; the next onChange request will create a new one.
                if (_getActionsTimer != null && _timerCount <= 1)
                {
                    _timerCount = 0;
                    _getActionsTimer.Dispose();
                    _getActionsTimer = null;
                    _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus _getActionsTimer disposed _timerCount = {_timerCount}");
                }
                else
                {
                    _timerCount -= 1;
                    _logger?.LogInfo(LogLevel.Info, $"---PerformGetProductStatus _getActionsTimer decremented _timerCount = {_timerCount}");
                }
            }

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformGetProductStatus");
        }

        /// <summary>
        /// PerformGetProductStatusWithTimeout
        /// performs a get of ProductStatus dyn from the DeviceManager with a timeout.
        /// Waits for the action to be performed or for the timeout to be exceeded.
        /// </summary>
        /// <returns>CompletionCodeEnum</returns>
        private async Task<CompletionCodeEnum> PerformGetProductStatusWithTimeout(string sessionUri, OwsAction owsAction, string onChange)
        {
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                int retries = 5;
                bool succeeded = false;
                bool done = false;
                bool retry = false;
                string productStatusDynAsText = null;

                while (!done && !IsFlowCancelled)
                {
                    productStatusDynAsText = await _deviceManager.DeviceOperationService.GetProductStatusDynAsText(CurrentDevice);
                    if (!string.IsNullOrWhiteSpace(productStatusDynAsText))
                    {
                        succeeded = true;
                    }
                    else
                    {
                        succeeded = false;
                        if (--retries > 0)
                        {
                            retry = true;
                            await Task.Delay(100);
                        }
                        else
                        {
                            retry = false;
                        }
                    }

                    if (succeeded)
                    {
                        if (onChange != null && string.Equals(onChange, "true", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!string.IsNullOrWhiteSpace(_lastProductStatusAsText) && _lastProductStatusAsText != productStatusDynAsText)
                            {
                                _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetProductStatusWithTimeout succeeded and is different, so done ");
                                _lastProductStatusAsText = productStatusDynAsText;
                                _sessionData.device.productStatus = Converters.ToBase64String(productStatusDynAsText);
                                result = CompletionCodeEnum.Success;
                                done = true;
                            }
                            else
                            {
                                _logger?.LogInfo(LogLevel.Info, "---PerformGetProductStatusWithTimeout succeeded but is same, so not done ");
                                // don't exit flows if results are the same
                                done = false;

                                // there are no remaining actions on the Ows server so if no cahnges we are done
                                if (_noRemainingActions)
                                {
                                    done = true;
                                }
                                if (string.IsNullOrWhiteSpace(_lastProductStatusAsText))
                                {
                                    _logger?.LogError("---PerformGetProductStatusWithTimeout succeeded but is _lastProductStatusAsText was null ");
                                    _lastProductStatusAsText = productStatusDynAsText;
                                }

                                // waiting for changes, so just add the command again
                                if (ExitOobeSetup == false && _noRemainingActions == false)
                                {
                                    // now add back the command
                                    await AddCommandsToPendingActions(sessionUri);
                                }
                                await Task.Delay(1000);
                            }
                        }
                        else
                        {
                            _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetProductStatusWithTimeout succeeded and onChange is false, so done ");
                            _lastProductStatusAsText = productStatusDynAsText;
                            _sessionData.device.productStatus = Converters.ToBase64String(productStatusDynAsText);
                            result = CompletionCodeEnum.Success;
                            done = true;
                        }
                    }
                    else if (retry)
                    {
                        _logger?.LogInfo(LogLevel.Info, "---PerformGetProductStatusWithTimeout failed, retrying");
                    }
                    else
                    {
                        _logger?.LogInfo(LogLevel.Info, "---StartOwsLoop PerformGetProductStatusWithTimeout failed, so done");
                        result = CompletionCodeEnum.LostCommunication;
                        done = true;
                    }
                }
            }
            _logger?.LogExit($"---PerformGetProductStatusWithTimeout returns {result}");
            return result;
        }

        /// <summary>
        /// PerformGetClaimPostcard
        /// gets the claim postcard for the device, retrying on failure,
        /// and reports the completion of the action.
        /// </summary>
        private async Task PerformGetClaimPostcard(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformGetClaimPostcard");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            // Two attempts are made with a 100 ms pause after each failure; if the flow is
            // cancelled before the first attempt, the result is LostCommunication.
            int retries = 2;
            bool succeeded = false;
            while (!succeeded && retries-- > 0 && !IsFlowCancelled)
            {
                succeeded = await GetPostcard(_sessionData.device);
                if(!succeeded)
                {
                    await Task.Delay(100);
                }
            }
            if (succeeded)
            {
                result = CompletionCodeEnum.Success;
            }
            else
            {
                result = CompletionCodeEnum.LostCommunication;
            }

            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }
            _logger?.LogExit("---PerformGetClaimPostcard");
        }

        /// <summary>
        /// PerformConfigDeviceAnalytics
        /// configures device analytics
        /// </summary>
        /// <param name="owsAction"></param>
        /// <returns></returns>
        private async Task PerformConfigDeviceAnalytics(OwsAction owsAction)
        {
            _logger?.LogEnter("---PerformConfigDeviceAnalytics");
            CompletionCodeEnum result = CompletionCodeEnum.InvalidParameter;
            var config = new UsageDataCollectionSettingsContainer();
            string userConsentString = string.Empty;
            string devicePurposeString = string.Empty;
            string numOfEmployeesMin = string.Empty;
            string numOfEmployeesMax = string.Empty;

            // first get user consent param if it exists
            if (owsAction.Params.ContainsKey("userConsent"))
            {
                userConsentString = owsAction.Params["userConsent"]?.ToString();
            }
            _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformConfigDataAnalytics userConsentString param = " + userConsentString);

            // now get device purpose param if it exists
            if (owsAction.Params.ContainsKey("devicePurpose"))
            {
                devicePurposeString = owsAction.Params["devicePurpose"]?.ToString();
            }
            _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformConfigDataAnalytics devicePurposeString param = " + devicePurposeString);

            // now get the business data param if the device purpose string was set to businessData
            if (!string.IsNullOrWhiteSpace(devicePurposeString) && devicePurposeString == "business") // if business then we expect businessData
            {
                // now numberOfEmployeesMin param if it exists
                if (owsAction.Params.ContainsKey("numberOfEmployeesMin"))
                {
                    numOfEmployeesMin = owsAction.Params["numberOfEmployeesMin"]?.ToString();
                }
                _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformConfigDataAnalytics numOfEmployeesMin param = " + numOfEmployeesMin);

                // now numberOfEmployeesMax param if it exists
                if (owsAction.Params.ContainsKey("numberOfEmployeesMax"))
                {
                    numOfEmployeesMax = owsAction.Params["numberOfEmployeesMax"]?.ToString();
                }
                _logger?.LogInfo(LogLevel.Info, "---PerformSetupCommand PerformConfigDataAnalytics numOfEmployeesMax param = " + numOfEmployeesMax);
            }

            // we must check the PrinterBasedUsageTrackingOptinSetting to decide if we do anything at all
            if (PrinterBasedUsageTrackingOptinSetting?.SettingValue == bool.TrueString && userConsentString == "optedIn")
            {
                config.UserConsent = UserConsentEnum.OptedIn;

                // A purpose string that is not in the map leaves DevicePurpose at its default, so
                // the employee counts below are only applied when the map yields Business.
                if (IXVEVO.OwsCommunication.Abstractions.Conventions.DevicePurposeStringToDevicePurposeEnumMap.ContainsKey(devicePurposeString))
                {
                    config.DevicePurpose = IXVEVO.OwsCommunication.Abstractions.Conventions.DevicePurposeStringToDevicePurposeEnumMap[devicePurposeString];
                }

                if (config.DevicePurpose == DevicePurposeEnum.Business)
                {
                    // set the min/max numbers if they were passed in the params
                    if (!string.IsNullOrWhiteSpace(numOfEmployeesMin))
                    {
                        config.NumberOfEmployeesMin = numOfEmployeesMin;
                    }
                    if (!string.IsNullOrWhiteSpace(numOfEmployeesMax))
                    {
                        config.NumberOfEmployeesMax = numOfEmployeesMax;
                    }
                }
                try
                {
                    if (await _deviceManager.DeviceOperationService.SetUsageDataCollectionSettings(CurrentDevice, config))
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
                    _logger?.LogException("PerformConfigDeviceAnalytics", ex);
                    result = CompletionCodeEnum.UserCancelled;
                }
            }
            else
            {
                result = CompletionCodeEnum.Success;
            }
            _logger?.LogInfo(LogLevel.Info, $"---PerformConfigDeviceAnalytics call SetActionCompletion {result}");
            // Every outcome, including the skipped case, is reported to the service; a report that
            // fails is kept in the not-complete list.
            if (!await _owsLib.SetActionCompletion(owsAction, result, _sessionData))
            {
                _actionCommands.AddNotComplete(owsAction, result);
            }

            _logger?.LogExit("---PerformConfigDeviceAnalytics");
        }
    }
}
