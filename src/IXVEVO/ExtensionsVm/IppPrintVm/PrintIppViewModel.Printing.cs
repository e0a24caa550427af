/*
 * Drives an IPP print preview: it loads and filters printer capabilities, checks whether the
 * printer will take a job, renders the photo or document preview, saves the image and cancels a
 * submitted job. PrintAsync is the central flow. It fixes the settings and rotation on
 * ItemToPrint, then runs the accepting-jobs check alongside an optional upload in background tasks
 * and awaits both. It then renders and decides IsPrintEnabled from the check, the prompt flags and
 * whether remote settings are still being retrieved. InitializeDefaults and
 * GetPrinterCapabilitiesAsync both write into the shared _lastSelectedSettings, which PrintAsync
 * and SaveImageAsync then attach to ItemToPrint. Results reach the UI through StatusMessage,
 * WaitingForData and the enable and visibility flags.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

using System.ServiceModel;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.DeviceSvcs.Ipp.Operations.ConfirmationJob;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.SysUtils;
using System.IO;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public partial class PrintIppViewModel : BindableBase
    {
        public CancellationTokenSource PrintJobCancelToken { get; private set; }
        /// <summary>
        /// Like the other properties here, the setter raises change notification on every
        /// assignment, even when the value is unchanged, so bindings refresh on each set.
        /// </summary>
        public object BmpImageSource
        {
            get { return _bmpImageSource; }
            set
            {
                _bmpImageSource = value;
                OnPropertyChanged(nameof(BmpImageSource));
            }
        }
        public bool ShowAddCustomSizeGrid
        {
            get
            {
                return _showAddCustomSizeGrid;
            }
            set
            {
                _showAddCustomSizeGrid = value;
                OnPropertyChanged(nameof(ShowAddCustomSizeGrid));
            }
        }
        public string CustomSizeLink
        {
            get
            {
                return _customSizeLink;
            }
            set
            {
                _customSizeLink = value;
                OnPropertyChanged(nameof(CustomSizeLink));
            }
        }
        public string CustomHeightMismatchMessage
        {
            get
            {
                return _customHeightMismatchMessage;
            }
            set
            {
                _customHeightMismatchMessage = value;
                OnPropertyChanged(nameof(CustomHeightMismatchMessage));
            }
        }
        public string CustomWidthMismatchMessage
        {
            get
            {
                return _customWidthMismatchMessage;
            }
            set
            {
                _customWidthMismatchMessage = value;
                OnPropertyChanged(nameof(CustomWidthMismatchMessage));
            }
        }
        public bool IsRollSelected
        {
            get
            {
                return _isRollSelected;
            }
            set
            {
                _isRollSelected = value;
                OnPropertyChanged(nameof(IsRollSelected));
            }
        }
        public bool PrivatePickupOptionAvailable
        {
            get
            {
                return _privatePickupOptionAvailable;
            }
            set
            {
                _privatePickupOptionAvailable = value;
                OnPropertyChanged(nameof(PrivatePickupOptionAvailable));
            }
        }
        public bool PrivatePickupOptionEnable
        {
            get
            {
                return _privatePickupOptionEnable;
            }
            set
            {
                _privatePickupOptionEnable = value;
                OnPropertyChanged(nameof(PrivatePickupOptionEnable));
            }
        }
        public IIppPrivatePickupMode PrivatePickupOption
        {
            get
            {
                return _privatePickupOption;
            }
            set
            {
                _privatePickupOption = value;
                OnPropertyChanged(nameof(PrivatePickupOption));
            }
        }

        /// <summary>
        /// Resolves a localized string through the same resource instance that supplies the status
        /// texts below.
        /// </summary>
        public string GetString(string id)
        {
            return _resourceInstance.GetString(id);
        }

        public Task<Stream> GetImage(IPrintImageItem SelectedImage)
        {
            return null;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns></returns>
        public async Task<LastSelectedSettings> InitializeDefaults()
        {
            Logger?.LogEnter("");

            // Printing is disabled and the waiting state is shown while capabilities load; this
            // method does not clear WaitingForData afterwards.
            IsPrintEnabled = false;

            WaitingForData = true;

            // A null result comes back when the helper reports failure before supplying
            // capabilities, or when an exception was swallowed inside GetPrinterCapabilitiesAsync.
            var capabilities = await GetPrinterCapabilitiesAsync();

            if (capabilities != null)
            {
                _lastSelectedSettings.LastPrinterCapabilites = capabilities;
            }
            else
            {
                // The fallback uses fresh, unfiltered built-in lists and a default resolution of
                // 300, so a print settings object can still be built without a printer response.
                _lastSelectedSettings.LastPrinterCapabilites = new PrinterCapabilites()
                {
                    MediaSizesSupported = new SupportedMediaSizes(_resourceInstance).ToStringList(),
                    MediaTypesSupported = new SupportedMediaTypes(_resourceInstance).ToStringList(),
                    MediaSourcesSupported = new SupportedMediaSources(_resourceInstance).ToStringList(),
                    DefaultResolution = 300
                };
            }

            // The print settings are derived from the job type and whichever capabilities were
            // chosen above, so they must be built after that choice.
            _lastSelectedSettings.LastPrintSettings = new PrintSettings(JobType, _lastSelectedSettings.LastPrinterCapabilites, _resourceInstance, _logger);

            // A missing item is tolerated here; the settings are still returned to the caller.
            if (ItemToPrint != null)
                ItemToPrint.LastSavedSettings = _lastSelectedSettings;

            Logger?.LogExit($" ret {_lastSelectedSettings}");

            return _lastSelectedSettings;
        }

        public async Task<bool> IsPrinterAcceptingJobs(Action<string> returnLastStatus)
        {
            _logger.LogEnter();

            string statusString = string.Empty;

            bool isPrinterAcceptingJobs = await RemotePrintHelper.IsPrinterAcceptingJobs();
            // A refusing printer has three outcomes: IPP unsupported throws
            // InvalidOperationException, offline throws CommunicationException, and otherwise the
            // method returns false. Both throwing paths disable printing first.
            if (!isPrinterAcceptingJobs)
            {
                if (RemotePrintHelper.CurrentDevice.IsIppSupported == SupportState.No)
                {
                    IsPrintEnabled = false;
                    throw new InvalidOperationException();
                }

                if (!RemotePrintHelper.CurrentDevice.IsOnline || RemotePrintHelper.CurrentDevice.Status.StateReasons == DeviceStateReasons.PrinterIsOffline)
                {
                    IsPrintEnabled = false;
                    throw new CommunicationException();
                }

                isPrinterAcceptingJobs = false;
                 // Only this non-throwing refusal reports a status through the callback; the
                 // caller shows it as the refusal reason.
                 statusString = _resourceInstance.GetString("Print_TryAgainLater");
                returnLastStatus(statusString);


            } 

            _logger.LogExit("IsPrinterAcceptingJobs " + statusString);

            return isPrinterAcceptingJobs;
        }

        public void ChangePreview(int selectedPage)
        {
            // A null or empty page list leaves both the message and the current page unchanged.
            // For page 2 of a five-page list, the format gets 2 as its first argument and 5 as its
            // second.
            if (DocPageList?.Count > 0)
            {
                PageCountMessage = string.Format(_pageCountString, selectedPage, DocPageList.Count);
                CurrentPageNumber = selectedPage;
            }
        }

        public async Task<PrinterCapabilites> GetPrinterCapabilitiesAsync()
        {
            _logger.LogEnter();

            PrinterCapabilites printerCapabilites = null;
            try
            {
                // The callback fills printerCapabilites; a null response is replaced by defaults
                // from the instance lists. When the helper returns false, whatever the callback
                // set, possibly null, is returned without filtering, storing or saving.
                if (!await RemotePrintHelper.GetPrinterCapabilities((PrinterCapabilites capabilities) =>
                {
                    printerCapabilites = capabilities ?? new PrinterCapabilites
                    {
                        MediaSizesSupported = _supportedMediaSizes.ToStringList(),
                        MediaTypesSupported = _supportedMediaTypes.ToStringList(),
                        MediaSourcesSupported = _supportedMediaSources.ToStringList(),
                        DefaultResolution = 300
                    };
                }))
                {
                    _logger.LogExit("GetPrinterCapabilitiesAsync failed");
                    return printerCapabilites;
                }


                // Only sizes the app knows and the printer reports are kept, in the app's list
                // order. For an app list of A4, Letter, Legal and a printer list of Letter, A4,
                // A3, the result is A4, Letter. A null app list yields an empty list.
                List<string> supportedMediaSizes = new List<string>();
                if (_supportedMediaSizes.SupportedMediaSizeList != null)
                {
                    foreach (var ms in _supportedMediaSizes.SupportedMediaSizeList)
                    {
                        if (printerCapabilites.MediaSizesSupported.Contains(ms.IppIdentifier))
                        {
                            supportedMediaSizes.Add(ms.IppIdentifier);
                        }
                    }

                }

                printerCapabilites.MediaSizesSupported = supportedMediaSizes;

                // Media types are filtered the same way as sizes: kept in the app's order, and
                // empty when the app list is null.
                List<string> supportedMediaTypes = new List<string>();
                if (_supportedMediaTypes.SupportedMediaTypesList != null)
                {
                    foreach (var mt in _supportedMediaTypes.SupportedMediaTypesList)
                    {
                        if (printerCapabilites.MediaTypesSupported.Contains(mt.IppIdentifier))
                        {
                            supportedMediaTypes.Add(mt.IppIdentifier);
                        }
                    }

                }

                printerCapabilites.MediaTypesSupported = supportedMediaTypes;


                // Media sources are filtered the same way, so all three lists now hold only
                // identifiers known on both sides.
                List<string> supportedMediaSources = new List<string>();
                if (_supportedMediaSources.SupportedMediaSourceList != null)
                {
                    foreach (var ms in _supportedMediaSources.SupportedMediaSourceList)
                    {
                        if (printerCapabilites.MediaSourcesSupported.Contains(ms.IppIdentifier))
                        {
                            supportedMediaSources.Add(ms.IppIdentifier);
                        }
                    }

                }

                printerCapabilites.MediaSourcesSupported = supportedMediaSources;

                // Custom size properties are updated from the filtered capabilities, before they
                // are stored and saved under the "PrinterCapabilities" key.
                UpdateCustomSizeProperties(printerCapabilites);
                _lastSelectedSettings.LastPrinterCapabilites = printerCapabilites;

                await _lastSelectedSettings.SaveLastSettings("PrinterCapabilities");

                _logger.LogInfo(LogLevel.Info, "GetPrinterCapabilitiesAsync done pq is " + printerCapabilites.PrintQuality.ToString());
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the caller receives printerCapabilites as
                // it stands at that moment, which may be null or partly filtered.
                _logger.LogException("Failed to get printer capabilites.", e);
            }

            _logger.LogExit();
            return printerCapabilites;
        }
        public async Task PrintAsync(PrintingJobType jobType, bool nonPdfDoc = false)
        {
            _logger.LogEnter($"{jobType}");
            // A photo job or a job with a PDF enters this block only when an item to print
            // exists, since ItemToPrint is used below.
            if (ItemToPrint != null && (jobType == PrintingJobType.Photo || PdfToPrint != null))
            {
                // Printing is disabled and the creating-preview message is shown for the whole
                // preparation. The three job status strings are loaded into fields for use by
                // other members.
                IsPrintEnabled = false;

                WaitingForData = true;
                StatusMessage = _resourceInstance.GetString("IppPrint_CreatingPreview/Text");
                _printJobFailedString = _resourceInstance.GetString("IppStatus_PrintJobFailed");
                _printInProgressString = _resourceInstance.GetString("IppStatus_Processing");
                _printJobCompletedString = _resourceInstance.GetString("IppStatus_PrintJobCompleted");

                // With no settings yet, InitializePrintSettings creates them for this job type;
                // otherwise only the job type is updated on the existing settings.
                if (_lastSelectedSettings == null)
                {
                    _lastSelectedSettings = await InitializePrintSettings(_lastSelectedSettings, jobType);
                }
                else
                {
                    _lastSelectedSettings.LastPrintJobType = jobType;
                }
                SetImageRectForRoll();
                ItemToPrint.LastSavedSettings = _lastSelectedSettings;


                // Rotation is derived from orientation only when ShouldRotate is currently false,
                // so a true value already on the item is kept.
                if (!ItemToPrint.ShouldRotate)
                {
                    if (Orientation?.IppIdentifier == OrientationSupported.LandScape)
                    {
                        ItemToPrint.ShouldRotate = true;
                    }
                    else
                    {
                        ItemToPrint.ShouldRotate = false;
                    }
                }
                

                // These locals are written inside the background task and read only after
                // Task.WhenAll completes, so the results are visible here.
                bool isPrinterAcceptingJobs = false;
                string lastStatusString = string.Empty;
                bool error = false;
                
                // Check failures are mapped to statuses. IPP unsupported sets error and the
                // not-supported text, and cancellation or communication failure sets error and the
                // communication text. Any other exception leaves error false and keeps its
                // message, so that message is later shown as the status.
                var t1 = Task.Run(async () =>
                {
                    try
                    {
                        isPrinterAcceptingJobs = await IsPrinterAcceptingJobs((last_status) =>
                        {
                            lastStatusString = last_status;
                        });
                    }
                    catch (InvalidOperationException)
                    {
                        error = true;
                        lastStatusString = _resourceInstance.GetString("IppStatus_IppNotSupported");
                    }
                    catch (OperationCanceledException)
                    {
                        error = true;
                        lastStatusString = _resourceInstance.GetString("IppStatus_CommunicationError");
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        error = true;
                        lastStatusString = _resourceInstance.GetString("IppStatus_CommunicationError");
                    }
                    catch (Exception exception)
                    {
                        error = false;
                        lastStatusString = exception.Message;
                        _logger.LogException("PrintAsync", exception);
                    }
                    
                });

                List<Task> tasks = new List<Task>();
                tasks.Add(t1);

                // For non-PDF documents, the file is uploaded at the same time as the acceptance
                // check; PDF and photo jobs skip the upload.
                var isRemoteEnabledTask = Task.Run(async () => {
                    if (nonPdfDoc)
                    {
                        RemotePrintHelper.RemoteJob = await RemotePrintHelper.UploadToSierra(ItemToPrint.IppCopiedFilePath, true, (PrintSettings)_lastSelectedSettings.LastPrintSettings);
                        
                    }
                });

                tasks.Add(isRemoteEnabledTask);
                await Task.WhenAll(tasks);

                bool canEnablePrint = false;

                // A non-PDF upload that produced no job, or a job without a download link, is
                // tried once more, this time after the check has finished.
                if (RemotePrintHelper.RemoteJob == null || string.IsNullOrEmpty(RemotePrintHelper.RemoteJob?.DownloadLink))
                {
                    if (nonPdfDoc)
                    {
                        RemotePrintHelper.RemoteJob = await RemotePrintHelper.UploadToSierra(ItemToPrint.IppCopiedFilePath, true, (PrintSettings)_lastSelectedSettings.LastPrintSettings);
                    }
                }

                if (!isPrinterAcceptingJobs)
                {
                    IsPrintEnabled = false;

                    // A plain status, such as the try-again text or an unexpected exception
                    // message, is shown as is. When error is set, the generic communication text
                    // replaces the captured one, so the not-supported text is not shown. An empty
                    // status without error falls back to the busy string.
                    if (!error && !string.IsNullOrEmpty(lastStatusString))
                    {
                        StatusMessage = lastStatusString;
                    }
                    else
                    {
                        StatusMessage = error ? _resourceInstance.GetString("IppStatus_CommunicationError") : _printerBusyString;
                    }

                    _logger.LogInfo(LogLevel.Warn, "PrintAsync print disabled " + StatusMessage);
                }

                IsPrintVisible = true;
                IsDoneVisible = false;

                if (ItemToPrint != null)
                {
                    // Rendering follows the item's own JobType, not the jobType argument; other
                    // job types render nothing but still reach the enable logic below.
                    switch (ItemToPrint.JobType)
                    {
                        case PrintingJobType.Photo:
                            await PrintPhotoAsync();
                            OnPropertyChanged(nameof(ItemToPrint));
                            break;
                        case PrintingJobType.Document:
                            await PrintDocumentAsync();
                            OnPropertyChanged(nameof(DocPageList));
                            OnPropertyChanged(nameof(PageCountMessage));
                            break;
                    }
                    
                    // Printing is allowed only when the printer accepts jobs and no password,
                    // unsupported-password or error prompt is showing after rendering.
                    if (isPrinterAcceptingJobs && !ShowPasswordError && !ShowPasswordNotSupportedPrompt && !ShowErrorPrompt)
                    {
                        canEnablePrint = true;
                        IsPrintEnabled = true;
                        StatusMessage = "";
                    }

                    // The status is cleared only when the printer accepts jobs, so a refusal
                    // message set above survives rendering.
                    if (isPrinterAcceptingJobs)
                        StatusMessage = string.Empty;
                }


                // When remote settings retrieval has started but not finished, the waiting state
                // is kept with a retrieval message. The final enable below is then false even if
                // canEnablePrint is true.
                _docRendered = true;
                if (_settingsRetrievalStarted && !_settingsRetrieved)
                {
                    StatusMessage = _resourceInstance.GetString("IppPrint_GetRemotePrintingStatus/Text");
                    WaitingForData = !_settingsRetrieved;
                    _logger.LogInfo(LogLevel.Warn, $"WaitingForData is {WaitingForData}");
                }
                else
                {
                    WaitingForData = false;
               }

                // IsPrintEnabled needs both conditions. For example, an accepting printer with
                // retrieval still pending gives WaitingForData true and so disables printing.
                IsPrintEnabled = !WaitingForData && canEnablePrint;
                _logger.LogInfo(LogLevel.Warn, $"IsPrintEnabled is {IsPrintEnabled} ,canEnablePrint is{canEnablePrint}");

            }
            // Initialized is set even when the guard above skipped all preparation.
            Initialized = true;

            _logger.LogExit("PrintAsync ");
        }

        public async Task SaveImageAsync()
        {
            _logger.LogEnter();

            // Printing stays disabled after saving; this method does not enable it again.
            IsPrintEnabled = false;

            _printJobFailedString = _resourceInstance.GetString("IppStatus_PrintJobFailed");
            _printInProgressString = _resourceInstance.GetString("IppStatus_Processing");
            _printJobCompletedString = _resourceInstance.GetString("IppStatus_PrintJobCompleted");

            ItemToPrint.LastSavedSettings = _lastSelectedSettings;
            // Unlike PrintAsync, rotation is always recomputed here from the current orientation,
            // so an earlier true value is overwritten. The method assumes ItemToPrint is not null.
            if (Orientation?.IppIdentifier == OrientationSupported.LandScape)
            {
              ItemToPrint.ShouldRotate = true;  
            }
            else
            {
                ItemToPrint.ShouldRotate = false;
            }

            _logger.LogInfo(LogLevel.Warn, "SaveImageAsync: saving images");

            // The writable image is generated with the rotation chosen above, after the current
            // settings have been attached to the item.
            await ItemToPrint.GenerateWritableImage(new RectSize(0, 0), ItemToPrint.ShouldRotate, false, false, false);

            _logger.LogInfo(LogLevel.Warn, "SaveImageAsync: saved images");

            _logger.LogExit("SaveImageAsync ");
        }

        public async Task<bool> CancelJobAsync()
        {
            _logger.LogEnter();
            var canceled = false;

            // A jobID of -1 returns false right away, without contacting the printer.
            if (JobInfo.jobID == -1)
            {
                return canceled;
            }

            _logger.LogInfo(LogLevel.Info, "Got jobid going to try cancel the job");

            try
            {
                var status = await RemotePrintHelper.CancelPrintJob(JobInfo);
                string status_string = null;
                // A false result from the helper leaves the status unchanged and the method
                // returns false.
                if (status)
                {
                    _logger.LogInfo(LogLevel.Info, "Cancel print job retuned success");
                    // Only status code 0 counts as a cancellation: the canceled message is shown,
                    // cancel is disabled, Done is shown and true is returned. UI state is changed
                    // through ExecuteOnUiThread.
                    if (JobInfo.StatusCode == 0)
                    {
                        _logger.LogInfo(LogLevel.Info, "Status code is 0");
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            status_string = "PrintJobCanceled";
                            string str = string.Format("{0}{1}", PRINT_OPERATION_STATUS_RESOURCES_PATH_WP8, status_string);
                            string resourceString = _resourceInstance.GetString(str);
                            StatusMessage = resourceString;
                            IsCancelEnabled = false;
                            IsDoneVisible = true;
                            WaitingForData = false;
                        });
                        _logger.LogInfo(LogLevel.Info, "Status messsage: " + StatusMessage);
                        canceled = true;
                    }
                    else
                    {
                        _logger.LogInfo(LogLevel.Info, $"Status code is {JobInfo.StatusCode}");
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            if (JobInfo != null)
                            {
                                // Any other code is shown through a resource key made from the
                                // status path prefix and the code's enum name. When that lookup is
                                // empty, the job's own state string is shown instead. The method
                                // then returns false.
                                status_string = Enum.GetName(typeof(ResponseStatusCodes), JobInfo.StatusCode);
                                string str = string.Format("{0}{1}", PRINT_OPERATION_STATUS_RESOURCES_PATH_WP8, status_string);
                                string resourceString = _resourceInstance.GetString(str);
                                if (string.IsNullOrEmpty(resourceString))
                                {
                                    StatusMessage = JobInfo.jobStateString;
                                }
                                else
                                {
                                    StatusMessage = resourceString;
                                }

                                IsCancelEnabled = false;
                            }
                        });
                        _logger.LogInfo(LogLevel.Info, "Status messsage: " + StatusMessage);

                    }
                }
            }
            catch (OperationCanceledException e)
            {
                _logger.LogException("CancelJobAsync exception ", e);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogException("CancelJobAsync some other exception ", e);
            }

            _logger.LogExit();
            return canceled;
        }
    }
}
