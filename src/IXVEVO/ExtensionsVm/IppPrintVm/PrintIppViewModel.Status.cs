/*
 * Restores and persists print settings before a job, prepares a photo for printing, turns IPP and
 * job status names into localized messages, and checks the chosen borderless, media and duplex
 * options against the claimed printer's supported settings. InitializePrintSettings uses one
 * shared LastSelectedSettings object throughout: it loads capabilities, then the job type, then
 * the per-type settings, and writes the settings back only when defaults had to be corrected.
 * GetStatusMessage and VerifySettingsSelection both take their text from _resourceInstance, and
 * VerifySettingsSelection also sets StatusMessage when a bin cannot take the chosen media. The
 * remaining methods handle the private pickup choice, decide whether to offer the connectivity
 * optimization prompt, and build an authenticated Roam API client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Roam;

using Newtonsoft.Json;

using PrintIppDefs = IXVEVO.Jarvis.DeviceSvcs.Definitions;
using PrintIppWsDefinitions = IXVEVO.Jarvis.DeviceSvcs.Ipp;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public partial class PrintIppViewModel : BindableBase
    {
        #region Private Methods

        /// <summary>
        /// Loads in a fixed order because the capabilities are needed both to build fresh settings
        /// and to verify defaults. When no capabilities were stored, it builds them from the view
        /// model's supported size, type and source lists with a default resolution of 300.
        /// </summary>
        private async Task<LastSelectedSettings> InitializePrintSettings(LastSelectedSettings lastSelectedSettings, ExtensionsVm.IppPrintVm.Abstractions.PrintingJobType jobType)
        {
            _logger.LogEnter("InitializePrintSettings");
            await lastSelectedSettings.LoadLastSettings("PrinterCapabilities");
            PrintIppDefs.PrinterCapabilites printerCaps = lastSelectedSettings.LastPrinterCapabilites ?? new PrintIppDefs.PrinterCapabilites
                {
                    MediaSizesSupported = _supportedMediaSizes.ToStringList(),
                    MediaTypesSupported = _supportedMediaTypes.ToStringList(),
                    MediaSourcesSupported = _supportedMediaSources.ToStringList(),
                    DefaultResolution = 300
                };
            // The fallback is stored back, so later readers of LastPrinterCapabilites get a value
            // even on first use.
            lastSelectedSettings.LastPrinterCapabilites = printerCaps;

            await lastSelectedSettings.LoadLastSettings("PrintingJobType");

            // JobType is assigned only when the requested type differs from the stored one; when
            // they match, the property is left as it is.
            if (jobType != lastSelectedSettings.LastPrintJobType)
            {
                JobType = jobType;
                lastSelectedSettings.LastPrintJobType = jobType;
            }
            if (jobType == ExtensionsVm.IppPrintVm.Abstractions.PrintingJobType.Document)
            {
                await lastSelectedSettings.LoadLastSettings("PrintSettingsPdf");
            }
            else
            {
                await lastSelectedSettings.LoadLastSettings("PrintSettingsPhoto");
            }

            // A fresh PrintSettings takes ItemToPrint.JobType rather than the jobType argument, so
            // ItemToPrint must be non-null when nothing was stored.
            IPrintSettings printSettings = lastSelectedSettings.LastPrintSettings ?? new PrintSettings(ItemToPrint.JobType, printerCaps, _resourceInstance, _logger);
            if (printSettings.ResourceInstance == null)
            {
                printSettings.ResourceInstance = _resourceInstance;
            }

            // The stored resolution is always replaced by the capabilities' default. That value is
            // persisted only if VerifyDefaults also reports a change.
            printSettings.Resolution = printerCaps.DefaultResolution;
            UpdateCustomSizeProperties(printerCaps);
            // VerifyDefaults returns true when it adjusted a setting. In that case the settings
            // are saved under the same key ("PrintSettingsPdf" or "PrintSettingsPhoto") they were
            // loaded from.
            bool updated = printSettings.VerifyDefaults(jobType, printerCaps);

            lastSelectedSettings.LastPrintSettings = printSettings;

            if (updated)
            {
                if (jobType == ExtensionsVm.IppPrintVm.Abstractions.PrintingJobType.Document)
                {
                    await lastSelectedSettings.SaveLastSettings("PrintSettingsPdf");
                }
                else
                {
                    await lastSelectedSettings.SaveLastSettings("PrintSettingsPhoto");
                }
            }

            _logger.LogExit("InitializePrintSettings " + printSettings.ToString());
            return lastSelectedSettings;
        }

        /// <summary>
        /// Returns without logging when there is nothing to print. A photo job is always shown as
        /// page 1 of 1.
        /// </summary>
        private async Task PrintPhotoAsync()
        {
            if (ItemToPrint == null) return;
            _logger.LogEnter("PrintPhotoAsync " + ItemToPrint?.ToString());

            PageCountMessage = String.Format(_pageCountString, 1, 1);

            // Switches the stored settings to photo render flags before the image is generated.
            // This is skipped when no settings were loaded.
            if (ItemToPrint.LastSavedSettings.LastPrintSettings != null)
            {
                ItemToPrint.LastSavedSettings.LastPrintSettings.RenderFlags = RF_PHOTO;
            }
            _logger?.LogInfo(LogLevel.Info, "PrintPhotoAsync Total Memory before GenerateImage: " + GC.GetTotalMemory(false));

            bool shouldRotate = ItemToPrint.ShouldRotate;
            // Rotation follows the item's own ShouldRotate flag. The total managed memory is
            // logged on both sides of this call.
            await ItemToPrint.GenerateWritableImage(new RectSize(0, 0), shouldRotate, true, true);
            _logger?.LogInfo(LogLevel.Info, "PrintPhotoAsync Total Memory after GenerateWritableImage: " + GC.GetTotalMemory(false));

            await Task.Delay(0);
            _logger.LogExit("PrintPhotoAsync ");
        }

        /// <summary>
        /// A non-null str is used as the status name as it is. Otherwise code goes through
        /// Enum.GetName, which yields null for a value with no enum member; null reaches the
        /// default branch. Any exception is logged and its message is returned as the status text.
        /// </summary>
        public string GetStatusMessage(int code, string str = null)
        {
            try
            {
                string msg = string.Empty;
                string key = string.Empty;
                string statusEnum = str ?? Enum.GetName(typeof(PrintIppWsDefinitions.ResponseStatusCodes), code);
                _logger.LogInfo(LogLevel.Debug, "GetStatusMessage enumname:" + statusEnum);
                // Many codes share one message. For example, the server error, server unavailable
                // and device error codes all show the timeout text, while most client-side errors
                // show the generic job failed text.
                switch (statusEnum)
                {
                    //IPP status codes
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.pending):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.Processing):
                        msg = _printInProgressString;
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.successful):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.successful_ignored_or_substituted_attributes):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.successful_conflicting_attributes):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.PrintJobCompleted):
                        msg = _printJobCompletedString;
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_not_possible):
                        key = "IppStatus_PrintJobNotCanceled";
                        msg = _resourceInstance.GetString(key);
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_timeout):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_internal_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_operation_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_service_unavailable):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_version_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_device_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.Timeout):
                        key = "IppStatus_Timeout";
                        msg = _resourceInstance.GetString(key);
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_bad_request):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_forbidden):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_not_authenticated):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_not_authorized):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_not_found):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_gone):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_request_entity_too_large):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_request_value_too_long):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_document_format_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_attributes_or_values_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_uri_scheme_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_charset_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_compression_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_compression_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_document_format_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_document_access_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_multiple_document_jobs_not_supported):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.PrintJobFailed):
                        msg = _printJobFailedString;
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.client_conflicting_attributes):
                        key = "IppStatus_SettingsConflicting";
                        msg = _resourceInstance.GetString(key);
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_temporary_error):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_busy):
                        key = "IppStatus_PrinterBusy";
                        msg = _resourceInstance.GetString(key);
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_not_accepting_jobs):
                        key = "IppStatus_PrinterNotAcceptingJobs";
                        msg = _resourceInstance.GetString(key);
                        break;

                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.server_job_canceled):
                    case nameof(PrintIppWsDefinitions.ResponseStatusCodes.PrintJobCanceled):
                        key = "IppStatus_PrintJobCanceled";
                        msg = _resourceInstance.GetString(key);
                        break;

                    default:
                        // Unlisted names are looked up under the path prefix plus the name: name
                        // "X" gives key PRINT_OPERATION_STATUS_RESOURCES_PATH_WP8 + "X". A null
                        // name formats as empty, leaving just the prefix.
                        key = string.Format("{0}{1}", PRINT_OPERATION_STATUS_RESOURCES_PATH_WP8, statusEnum);
                        msg = _resourceInstance.GetString(key);
                        break;
                }
                _logger.LogInfo(LogLevel.Debug, "GetStatusMessage "+ msg);

                return msg;
            }
            catch (Exception e)
            {
                _logger.LogException("GetStatusMessage exception", e);
                return e.Message;
            }
        }

        /// <summary>
        /// Checks run only when the borderless identifier is true; otherwise the method returns
        /// true. If _claimedPrinterSettings is null, the list is null and the foreach throws, which
        /// the catch turns into false.
        /// </summary>
        public bool VerifySettingsSelection()
        {
            try
            {
                List<IXVEVO.Jarvis.DeviceSvcs.HpConnected.InputBin> printSettings = _claimedPrinterSettings?.print_supported_settings.input_bins.input_bin;

                if (BorderLessMode?.IppIdentifier ?? false)
                {
                    // Only the first bin whose name equals the selected media source is searched.
                    // A combination matching size, type and borderless flag returns true at once,
                    // and the duplex check below is skipped.
                    foreach (IXVEVO.Jarvis.DeviceSvcs.HpConnected.InputBin ib in printSettings)
                    {
                        if (ib.input_bin_name == MediaSource?.IppIdentifier)
                        {
                            foreach (MediaCombination mc in ib.media_combinations.media_combination)
                            {
                                if (mc.media_size_name == MediaSize?.IppIdentifier)
                                {
                                    if (mc.media_size_type == MediaType?.IppIdentifier)
                                    {                                        
                                        if (mc.borderless_enabled == BorderLessMode?.IppIdentifier)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                            // Reached when the source bin matched but none of its combinations fit
                            // the selection. This is the only failure path that sets a
                            // user-visible message.
                            StatusMessage = _resourceInstance.GetString("IppStatus_SettingsConflicting2");
                            return false;
                        }                        
                    }                    
                    // Reached only when no bin matched the media source. Every bin must list the
                    // selected duplex identifier, otherwise the method returns false without a
                    // message.
                    foreach (IXVEVO.Jarvis.DeviceSvcs.HpConnected.InputBin settings in printSettings)
                    {
                        if (!settings.plex_supported.plex.Contains(DuplexPrinting?.IppIdentifier))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogException("Exception occured :", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// On and Off set IsPrivatePickup. Any other value leaves the flag unchanged, but the
        /// option is stored in every case.
        /// </summary>
        public async Task PrivatePickupComboSelChangeHandler(IppPrivatePickupMode privatePickupSelected)
        {
            if (privatePickupSelected.IppIdentifier == ExtensionsVm.IppPrintVm.Abstractions.PrivatePickupMode.On)
            {
                IsPrivatePickup = true;
            }
            else if (privatePickupSelected.IppIdentifier == ExtensionsVm.IppPrintVm.Abstractions.PrivatePickupMode.Off)
            {
                IsPrivatePickup = false;
            }
            PrivatePickupOption = privatePickupSelected;
        }

        /// <summary>
        /// True only when no optimization is running in the background, the current remote printer
        /// reports optimizedConnectivity as exactly false, and the user's role is Owner. A missing
        /// device or printer makes the comparisons fail, so the result is false.
        /// </summary>
        private async Task<bool> ShouldShowOptimizeMessageDialog()
        {
            _logger.LogEnter();

            await Task.Delay(0);

            _logger.LogInfo(LogLevel.Info, string.Format("OptimizationProgressInBackground:{0}, optimizedConnectivity:{1}, role:{2}", OptimizationProgressInBackground, RemotePrintHelper.CurrentDeviceVm?.RemotePrinter?.claimedPrinterInfo.optimizedConnectivity, RemotePrintHelper.CurrentDeviceVm?.RemotePrinter?.GetRole()));

            if (!OptimizationProgressInBackground
                && RemotePrintHelper.CurrentDeviceVm?.RemotePrinter?.claimedPrinterInfo.optimizedConnectivity == false
                && RemotePrintHelper.CurrentDeviceVm?.RemotePrinter?.GetRole() == AuthorizedRoles.Owner)
            {
                _logger.LogExit("true");
                return true;
            }

            _logger.LogExit("false");
            return false;
        }

        /// <summary>
        /// The user agent becomes "appName/appVersion platform/osVersion" when system utilities are
        /// available; otherwise the list stays empty. The client targets the configured
        /// optimized-connectivity URL with a 60-second timeout.
        /// </summary>
        async Task<RoamSwaggerClient> CreateRoamSwaggerClient(IHttpProvider http)
        {
            List<string> userAgent = new List<string>();

            if (_hpSystemUtilities != null)
            {
                var appName = _hpSystemUtilities.SystemInfo.GetAppName();
                var appVer = _hpSystemUtilities.SystemInfo.GetAppVersion(true);
                var platName = _hpSystemUtilities.SystemInfo.GetPlatform().ToString();
                var osVer = await _hpSystemUtilities.SystemInfo.GetOsVersion();

                userAgent.Add($"{appName}/{appVer} {platName}/{osVer}");
            }

            var rc = new RoamSwaggerClient(http)
            {
                BaseUrl = CommonConventionsPerServer.Singleton.ROAM_API_OPITIMIZED_CON_URL,
                Timeout = TimeSpan.FromSeconds(60)
            };

            http.InitializeProtocolCapability(rc.BaseUrl, true); //Initalize for capability
            // When the provider is still not initialized after the capability setup, the method
            // returns null, so callers must check for it. A Bearer header is set only when an
            // access code is present; otherwise an empty key/value pair is assigned.
            if (http.IsInitialized)
            {
                //Use Bearer token
                rc.Client.AuthorizationHeader = !string.IsNullOrEmpty(LogonServiceActive.Instance?.AccessCode) ? new KeyValuePair<string, string>("Bearer", LogonServiceActive.Instance.AccessCode) : new KeyValuePair<string, string>();
                
                rc.Client.UserAgentHeader = userAgent;
                return rc;
            }
            return null;
        }
        
        #endregion
    }
}
