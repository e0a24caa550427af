using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.HPDrLib;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The print job itself: the page range checked, the job sent to the printer with the settings
    /// chosen (through the cloud to a remote printer), its state followed until it ends; and the
    /// helpers the other parts call.
    /// </summary>
    public partial class PrintIppViewModel : BindableBase
    {
        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// Checks the page range, then sends the job; false, with the page range error or the printer's
        /// status shown, when the printer did not take it.
        /// </summary>
        public async Task<bool> PrintJobAsync()
        {
            _logger.LogEnter();
            var settings = (PrintSettings)LastSelectedSettings.LastPrintSettings;
            settings.PageRange = RangePrinting?.IppIdentifier == "range" ? PageRange : RangePrinting?.IppIdentifier == "current" ? (CurrentPageNumber + 1).ToString() : string.Empty;
            if (!ValidatePageRange(settings.PageRange))
            {
                _logger.LogExit("page range " + settings.PageRange);
                return false;
            }
            await SaveSettings();
            PrintJobCancelToken = new CancellationTokenSource();
            PrintSucceeded = false;
            IsPrintEnabled = false;
            IsDoneVisible = false;
            IsCancelVisible = true;
            IsCancelEnabled = true;
            ShowPrintingInProgress = true;
            PrintStatusText = StatusMessage = _resourceInstance.GetString("IppStatus_Processing");
            JobInfo = await RemotePrintHelper.CreateJobInfo();
            var sent = false;
            if (JobInfo != null)
            {
                if (RemotePrintHelper.ShouldPrintRemotely())
                {
                    RemotePrintHelper.RemoteJob = RemotePrintHelper.RemoteJob ?? await RemotePrintHelper.UploadToSierra(LocalPrintFilePath, false, settings);
                    sent = await RemotePrintHelper.SendPrint(RemotePrintHelper.RemoteJob, JobInfo, PrintJobCancelToken.Token);
                }
                else
                {
                    sent = await SendJobAsync(settings);
                }
            }
            if (!sent)
            {
                StatusMessage = GetStatusMessage(JobInfo?.StatusCode > 0 ? JobInfo.StatusCode : (int)ResponseStatusCodes.PrintJobFailed);
                ShowPrintJobFailedDlg();
                IsCancelVisible = false;
                IsDoneVisible = true;
            }
            _logger.LogExit($"sent {sent} job {JobInfo?.jobID}");
            return sent;
        }

        /// <summary>
        /// Reads the state of the job sent; true once it has ended (printed, canceled or failed), its
        /// outcome then shown and PrintSucceeded set.
        /// </summary>
        public async Task<bool> UpdatePrintJobStateAsync()
        {
            if (JobInfo == null || JobInfo.jobID == -1)
            {
                return true;
            }
            if (RemotePrintHelper.ShouldPrintRemotely())
            {
                var authorization = LogonServiceActive.Instance?.GetCurrentAuthorization() ?? default(KeyValuePair<string, string>);
                if (!await _deviceManager.DeviceOperationService.GetRemotePrintJobStatus(RemotePrintHelper.RemoteJob?.RemoteIppResourcePath, authorization, JobInfo))
                {
                    JobInfo.jobState = 8;
                }
            }
            else
            {
                JobInfo.jobState = IppJobState(await _deviceManager.DeviceOperationService.GetJobState(RemotePrintHelper.CurrentDevice, JobInfo.jobUri, null));
            }
            JobStateNum = JobInfo.jobState;
            JobState = _resourceInstance.GetString(PRINT_JOB_STATE_RESOURCES_PATH_WP8 + JobInfo.jobState);
            switch (JobInfo.jobState)
            {
                case 9:
                    PrintSucceeded = true;
                    PrintStatusText = StatusMessage = GetStatusMessage(0, nameof(ResponseStatusCodes.PrintJobCompleted));
                    ShowPrintingInProgress = false;
                    ShowPrintingFinishedOk = true;
                    break;
                case 7:
                    PrintStatusText = StatusMessage = GetStatusMessage(0, nameof(ResponseStatusCodes.PrintJobCanceled));
                    ShowPrintingInProgress = false;
                    break;
                case 8:
                    StatusMessage = GetStatusMessage(0, nameof(ResponseStatusCodes.PrintJobFailed));
                    ShowPrintJobFailedDlg();
                    break;
                default:
                    return false;
            }
            PrintOpStop = true;
            IsCancelVisible = false;
            IsDoneVisible = true;
            return true;
        }

        /// <summary>
        /// Sends the job to the printer itself: the document (for a photo, the picture made with the
        /// settings), validated, created, sent and closed.
        /// </summary>
        private async Task<bool> SendJobAsync(PrintSettings settings)
        {
            var device = RemotePrintHelper.CurrentDevice;
            var operations = _deviceManager.DeviceOperationService;
            var document = JobType == PrintingJobType.Photo ? await SaveImageWithLastSelectedSettings() : LocalPrintFilePath;
            JobInfo.DocumentUri = document;
            JobInfo.DocumentName = string.IsNullOrEmpty(CurrentFileName) ? Path.GetFileName(OriginalPrintFilePath ?? document) : CurrentFileName;
            JobInfo.DocFormat = JobType == PrintingJobType.Photo ? "image/png" : "application/pdf";
            JobInfo.Copies = settings.Copies;
            JobInfo.Media = settings.MediaSizeId;
            JobInfo.MediaSource = settings.MediaSourceId;
            JobInfo.MediaType = settings.MediaTypeId;
            JobInfo.Sides = settings.DuplexPrinting;
            JobInfo.PrintColorMode = settings.ColorModeId;
            JobInfo.PrintQuality = (int)settings.PrintQualityId;
            JobInfo.OrientationRequested = (int)settings.OrientationId;
            JobInfo.PageRange = settings.PageRange;
            JobInfo.IsBorderless = settings.BorderLessEnabled;
            JobInfo.jobImpressions = JobImpressions;
            JobInfo.cts = PrintJobCancelToken;
            if (!await operations.GetIppStatus(device, false) || !await operations.ValidateJob(device, JobInfo, false))
            {
                return false;
            }
            JobInfo = await operations.CreateJob(device, JobInfo, false);
            return JobInfo.jobID != -1
                && !PrintJobCancelToken.IsCancellationRequested
                && await operations.SendJob(device, JobInfo, false)
                && await operations.CloseJob(device, JobInfo, false);
        }

        /// <summary>
        /// A range the user typed must name pages of the document; else the range error shows.
        /// </summary>
        private bool ValidatePageRange(string range)
        {
            var valid = true;
            if (RangePrinting?.IppIdentifier == "range")
            {
                try
                {
                    var pages = PrintHelper.GetPagesFromRange(range);
                    valid = PdfToPrint == null || pages.All(p => p <= PdfToPrint.PageCount);
                }
                catch (FormatException)
                {
                    valid = false;
                }
            }
            PageRangeError = !valid;
            ShowPageRangeError = !valid;
            PageRangeErrorMessage = valid ? string.Empty : string.Format(_resourceInstance.GetString("IppPrint_PageRangeError"), PdfToPrint?.PageCount ?? 1);
            RangeMessageColor = valid ? "Gray" : "Red";
            return valid;
        }

        /// <summary>
        /// The IPP job-state of the printer's state of a job.
        /// </summary>
        private static int IppJobState(FWJobState state)
        {
            switch (state)
            {
                case FWJobState.PROCESSING_STOPPED: return 3;
                case FWJobState.PROCESSING: return 5;
                case FWJobState.Canceled: return 7;
                case FWJobState.COMPLETED: return 9;
                default: return 8;
            }
        }

        /// <summary>
        /// The app setting that says a background optimization of the printer's cloud connection is
        /// pending.
        /// </summary>
        private string GetOptimizedSettingsName()
        {
            return "PAOptimizedConnectivity_" + RemotePrintHelper.CurrentDevice?.Uuid;
        }

        /// <summary>
        /// The length along the roll a picture of the size prints at, across a roll rollWidth wide
        /// (up to maxWidth kept unscaled); turned when only that way it fits across.
        /// </summary>
        private float ImageGetPrintableHeight(int width, int height, int rollWidth, int maxWidth, out bool shouldRotate)
        {
            shouldRotate = width > maxWidth && height <= maxWidth;
            var across = shouldRotate ? height : width;
            var along = shouldRotate ? width : height;
            return across <= maxWidth ? along : along * (float)rollWidth / across;
        }

        /// <summary>
        /// The printer's range of custom sizes (inches), from its "custom_min_" and "custom_max_" sizes;
        /// the custom size is offered only where it names both, with the custom sizes the user added
        /// before among the sizes it supports.
        /// </summary>
        private void UpdateCustomSizeProperties(PrinterCapabilites capabilities)
        {
            var min = capabilities?.MediaSizesSupported?.FirstOrDefault(m => m.StartsWith("custom_min_"));
            var max = capabilities?.MediaSizesSupported?.FirstOrDefault(m => m.StartsWith("custom_max_"));
            ShowCustomSizeOption = min != null && max != null;
            if (ShowCustomSizeOption)
            {
                CustomMediaMinSize = Inches(_supportedMediaSizes.GetMediaSize(min));
                CustomMediaMaxSize = Inches(_supportedMediaSizes.GetMediaSize(max));
                var path = Path.Combine(_fileSystem.GetLocalStorageFolderPath(), "CustomMediaSizes.json");
                var added = File.Exists(path) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path)) : new List<string>();
                foreach (var identifier in added.Where(a => !CustomSizeCollection.Any(s => s.IppIdentifier == a)))
                {
                    var size = new IppMediaSize { IppIdentifier = identifier, LocalizedName = _resourceInstance.GetString("IppMediaSize_Custom") + " (" + identifier + ")", MediaSize = _supportedMediaSizes.GetMediaSize(identifier) };
                    CustomSizeCollection.Add(size);
                    _supportedMediaSizes.SupportedMediaSizeList.Add(size);
                    capabilities.MediaSizesSupported.Add(identifier);
                }
            }
        }

        /// <summary>
        /// Keeps the custom sizes the user added in the app's storage folder.
        /// </summary>
        private async Task SaveCustomSizeFile()
        {
            var path = Path.Combine(_fileSystem.GetLocalStorageFolderPath(), "CustomMediaSizes.json");
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(CustomSizeCollection.Select(s => s.IppIdentifier)));
        }

        private static RectSizeF Inches(RectSizeF hundredthsOfMillimetre)
        {
            return new RectSizeF(hundredthsOfMillimetre.Width / 2540f, hundredthsOfMillimetre.Height / 2540f);
        }
    }
}
