/*
 * Prints through a cloud print service for devices that are reached remotely or that use private
 * pickup, working beside the direct IPP flow of PrintIppViewModel. The constructor resolves the
 * current device and its view model. UpdateRemotePrinter then finds the claimed printer by UUID
 * and loads its settings and status. UploadToSierra uploads a local file; any file that is not an
 * image or PDF is rendered to PDF by the service and downloaded for preview. SendPrint renders
 * again with the last chosen settings, then validates, creates, sends and closes an IPP job
 * pointing at the rendered document, and records that job in local storage. RemotePrinter and
 * RemoteJob are shared state that these steps read and overwrite in turn, so the upload steps do
 * no work until UpdateRemotePrinter has set a printer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using Newtonsoft.Json;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using System.Threading;
using System.Linq;
using CoreGraphics;
using Foundation;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Runtime.CompilerServices;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using CGPoint = System.Drawing.PointF;
using IXVEVO.ExtensionsVm.RemotePrintAC;
using System.IO;
using PrintJobItem = IXVEVO.Jarvis.DeviceSvcs.HpConnected.IConnectedRemoteJob;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    // This class is used to add the selected print options for remoteprinting
    public class RemotePrintHelper : BindableBase
    {
        /// <summary>
        /// The constructor sets these collaborators and rejects null for each of them except the
        /// logger, which every member calls through a null-conditional.
        /// </summary>
        IDeviceManager _deviceManager;
        string _versionString;
        Jarvis.Storage.IHPFileSystem _fileSystem;
        IDeviceStatus _deviceStatus;
        IConnectionHelper _connectionHelper;
        ILogHelper _logger;
        IAppSettings _appSettings;
        /// <summary>
        /// This view model is read for the user's options and written with UI state: preview file,
        /// error prompts, status text and DeleteList, which collects temporary files.
        /// </summary>
        readonly PrintIppViewModel _ippVm;

        /// <summary>
        /// RemotePrintHelper Constructor
        /// </summary>
        /// <param name="ippPrintVM">Where any of the ipp print settings might be inside of</param>
        /// <param name="deviceManager">The device manager</param>
        /// <param name="deviceVm">The device view model.  This is were we get the device data contract from</param>
        /// <param name="resourceInstance">Resoure instance</param>
        /// <param name="connectionHelper">Connection Helper</param>
        /// <param name="appSettings">AppSettings.  Normally FileAppSettings.Default.</param>
        /// <param name="versionString">Version string for the Ipp tablet</param>
        /// <param name="fileSystem">FileSystem (nominally AppFileSystem.Default), where data/settings are stored</param>
        /// <param name="deviceStatus"> Device Status object - used for update device status</param>
        /// <param name="logger">The ILogHelper (LogHelper.Default) instance used for logging</param>
        public RemotePrintHelper(PrintIppViewModel ippPrintVM, IDeviceManager deviceManager, IDeviceVm deviceVm, HPResourceInstance.Abstractions.IResourceInstance resourceInstance, IConnectionHelper connectionHelper, IAppSettings appSettings, string versionString, Jarvis.Storage.IHPFileSystem fileSystem, IDeviceStatus deviceStatus, ILogHelper logger)
        {
            if (ippPrintVM == null)
                throw new ArgumentNullException("ippPrintVM");
            _ippVm = ippPrintVM;

            if (deviceManager == null)
                throw new ArgumentNullException("deviceManager");
            _deviceManager = deviceManager;

            // The "as" cast gives null for any IDeviceVm that is not a DeviceVm, and that sends
            // construction into the fallback below.
            CurrentDeviceVm = deviceVm as DeviceVm;

            if (connectionHelper == null)
                throw new ArgumentNullException("connectionHelper");
            _connectionHelper = connectionHelper;
            if (fileSystem == null)
                throw new ArgumentNullException("fileSystem");
            _fileSystem = fileSystem;
            
            if (appSettings == null)
                throw new ArgumentNullException("appSettings");
            _appSettings = appSettings;
            
            if (string.IsNullOrEmpty(versionString))
                throw new ArgumentNullException("versionString");
            _versionString = versionString;

            if (deviceStatus == null)
                throw new ArgumentNullException("deviceStatus");
            _deviceStatus = deviceStatus;

            _logger = logger;

            // Without a DeviceVm, the device manager's selected item is used, and a DeviceVm is
            // built around it with its three flags false. If that item is not a
            // SmartAppDeviceDataContract, both CurrentDevice and CurrentDeviceVm stay null.
            // Members that read CurrentDevice.IsDesignJetDevice or CurrentDeviceVm.RemotePrinter
            // need them set.
            if (CurrentDeviceVm == null)
            {
                CurrentDevice = _deviceManager?.SelectedItem as SmartAppDeviceDataContract;
                if(CurrentDevice != null)
                {
                    _logger?.LogError($"RemotePrintHelper is creating a DeviceVm something is wrong!", false);
                    CurrentDeviceVm = new DeviceVm(CurrentDevice, _deviceManager, _deviceStatus, _connectionHelper, false,false, false, _logger);
                }
            }
            else
                CurrentDevice = CurrentDeviceVm.DeviceModel;
            _logger?.LogInfo(LogLevel.Info, $" Current device IsIppSupported : {CurrentDevice?.IsIppSupported}");
            if (CurrentDevice?.IsIppSupported != Jarvis.DeviceSvcs.Definitions.SupportState.supported && CurrentDevice != null)
            {
                _logger?.LogInfo(LogLevel.Info, $" Current device is now IppSupported, IsIppSupported : {CurrentDevice?.IsIppSupported}");
            }
        }

        /// <summary>
        /// Identify if we should switch to remote print mode or follow direct print IPP.
        /// </summary>
        /// <returns>true is remote print doesn't depend on IPP, false if it needs to create IPP connection to printer</returns>
        public bool ShouldPrintRemotely()
        {
            // A null device or view model counts as false here, so printing goes remote only when
            // the device is flagged as a remote printer or private pickup is chosen.
            return ((CurrentDevice?.IsRemotePrinter ?? false) || (_ippVm?.IsPrivatePickup ?? false)) ? true : false;
        }

        /// <summary>
        /// Gets or sets the current device model instance and view model
        /// </summary>
        public DeviceVm CurrentDeviceVm { get; private set; }

        /// <summary>
        /// Holds the device data, taken from DeviceVm.DeviceModel or from the device manager's
        /// selected item; the device operation calls below pass it.
        /// </summary>
        public SmartAppDeviceDataContract CurrentDevice { get; private set; }

        /// <summary>
        /// Gets or sets the remote printer info object
        /// </summary>
        public IConnectedRemotePrinter RemotePrinter { get; set; }

        /// <summary>
        /// Gets or sets the remote print job info object
        /// </summary>
        public IConnectedRemoteJob RemoteJob { get; set; }

        /// <summary>
        /// RenderFile sets these only when it downloads a rendered PDF. RenderAndDownloadPdf clears
        /// them first, so a file left by an earlier render cannot be taken as success.
        /// </summary>
        public string RenderedFileName { get; private set; }
        public IHPFile RenderedHpFile { get; private set; }


        /// <summary>
        /// Returns false early when the connected service is missing. Otherwise it needs a
        /// logged-on service instance and a device UUID, and success ends up as
        /// UpdateDeviceSettings' result.
        /// </summary>
        public async Task<bool> UpdateRemotePrinter()
        {
            if (_deviceManager.ConnectedService == null)
                return false;
            _logger?.LogEnter("");
            bool success = false;

            IConnectedRemotePrinter printer = null;
            if (!String.IsNullOrEmpty(CurrentDevice?.Uuid) && LogonServiceActive.Instance != null && _deviceManager.ConnectedService != null)
            {
                // Lower-cases the UUID and removes every "urn:" and "uuid:" in it. For example,
                // "urn:uuid:ABC-1" becomes "abc-1", the form passed to the claimed printer lookup.
                var uuid = CurrentDevice.Uuid.ToLower().Replace("urn:", "").Replace("uuid:", "");
                // The printer arrives through the callback, so success needs both a true return
                // and a non-null printer.
                if (await _deviceManager.ConnectedService.SelectClaimedPrinterByUuid(LogonServiceActive.Instance, uuid, CurrentDevice.SerialNumber, (p) => printer = p) && printer != null)
                {
                    this.RemotePrinter = printer;
                    // The printer is also given to the DeviceVm, because
                    // UpdateSettingsFromDefaults reads it from there rather than from this helper.
                    this.CurrentDeviceVm.RemotePrinter = this.RemotePrinter;
                    CurrentDevice.Status.StateReasons = StatusType.PrinterIdle;
                    // get settings
                    success = await UpdateDeviceSettings();
                }
            }
            _logger?.LogExit($"ret {success}");
            return success;
        }

        /// <summary>
        /// Requests the printer settings and then the detailed status. Both requests run whatever
        /// the first one gives, and the result is true if either filled its property on
        /// RemotePrinter.
        /// </summary>
        public async Task<bool> UpdateDeviceSettings()
        {
            _logger?.LogEnter("");

            bool success = false;
            if (this.RemotePrinter != null && LogonServiceActive.Instance != null)
            {
                await _deviceManager.ConnectedService.UpdateDeviceSettings(LogonServiceActive.Instance, this.RemotePrinter);
                if (this.RemotePrinter.claimedPrinterSettings != null)
                {
                    success = true;
                }
                await _deviceManager.ConnectedService.UpdateDeviceDetailedStatus(LogonServiceActive.Instance, this.RemotePrinter);
                if (this.RemotePrinter.claimedPrinterDetailedStatus != null)
                {
                    success = true;
                }
            }
            _logger?.LogExit($"ret {success}");
            return success;
        }

        /// <summary>
        /// On success this overwrites the RemoteJob property. With no printer or no logon it leaves
        /// RemoteJob alone and returns the earlier job, which may be null. printer_id is null when
        /// claimedPrinterInfo is missing.
        /// </summary>
        async Task<PrintJobItem> UploadToStorage(string localFilePath)
        {
            _logger?.LogEnter(localFilePath ?? "");

            if (this.RemotePrinter != null && LogonServiceActive.Instance != null)
                RemoteJob = await _deviceManager.ConnectedService.UploadToStorage(LogonServiceActive.Instance, RemotePrinter.claimedPrinterInfo?.printer_id, localFilePath);

            _logger?.LogExit("ret UploadToStorage: " + RemoteJob?.DownloadLink);
            return RemoteJob;
        }

        /// <summary>
        /// Needs a non-empty path, a printer and a logon; otherwise it returns the current
        /// RemoteJob unchanged. After upload it fills gaps in the job and renders non-image,
        /// non-PDF files to a preview PDF.
        /// </summary>
        public async Task<PrintJobItem> UploadToSierra(string localFilePath, bool bPreview, PrintSettings printSettings = null)
        {
            _logger?.LogEnter(localFilePath ?? "");

            if (String.IsNullOrEmpty(localFilePath) == false && this.RemotePrinter != null && LogonServiceActive.Instance != null)
            {
                RemoteJob = await UploadToStorage(localFilePath);
                if (RemoteJob != null)
                {
                    // Any IPP endpoint, printer UUID or make and model that the upload did not
                    // return is taken from the claimed printer, so later render and IPP steps have
                    // them.
                    if (String.IsNullOrEmpty(RemoteJob.RemoteIppResourcePath))
                        RemoteJob.RemoteIppResourcePath = this.RemotePrinter.LinkIppEndpoint;
                    if (String.IsNullOrEmpty(RemoteJob.PrinterUuid))
                        RemoteJob.PrinterUuid = this.RemotePrinter.claimedPrinterInfo?.printer_uuid;
                    if (String.IsNullOrEmpty(RemoteJob.PrinterMakeModel))
                        RemoteJob.PrinterMakeModel = this.RemotePrinter.claimedPrinterInfo?.make_and_model;
                    var mimeType = RemoteJob.MimeType;
                    // The check is a case-sensitive substring test. For example, "image/jpeg" and
                    // "application/pdf" skip rendering, while "application/msword" contains
                    // neither and is rendered.
                    if (!mimeType.Contains("image") && !mimeType.Contains("pdf"))
                        RemoteJob = await RenderAndDownloadPdf(RemoteJob, bPreview, printSettings);
                }
            }

            _logger?.LogExit("ret UploadToSierra:" + RemoteJob?.RenderToPdfLink);
            return RemoteJob;
        }

        /// <summary>
        /// call this to send render request to HPConnected backend to render itemToPrint (RemoteJob) to pdf
        /// </summary>
        /// <returns></returns>
        async Task<PrintJobItem> RenderAndDownloadPdf(PrintJobItem remoteJob, bool bPreview, PrintSettings printSettings)
        {
            // Renders with download on and applies the downloaded PDF to the view model's preview.
            // The file name and file are cleared first, so they are non-empty afterwards only if
            // this render downloaded a file.
            if (remoteJob != null)
            {
                var renderType = remoteJob.MimeType;
                RenderedFileName = string.Empty;
                RenderedHpFile = null;
                remoteJob = await RenderFile(remoteJob, printSettings, bPreview, true);

                if (!string.IsNullOrEmpty(RenderedFileName)  && RenderedHpFile != null)
                {
                    _logger?.LogInfo(LogLevel.Info, " success RenderedFileName : " + RenderedFileName);
                    // The preview PDF and NoPreviewAvailable are set on the UI thread, since they
                    // are view model state.
                    await AsyncUiContext.Default.ExecuteOnUiThread(async () => {
                        await _ippVm.PdfToPrint.SetPdfFile(RenderedHpFile);
                        _ippVm.NoPreviewAvailable = false;
                    });
                }
                else
                {
                    _logger?.LogError(" error getting RenderedFile");
                }

            }
            return remoteJob;
        }

        /// <summary>
        /// DesignJet mode is on when a custom roll maximum width above zero is known or the device
        /// is flagged. CurrentDevice is read only when the roll width test fails.
        /// </summary>
        private bool IsDesignJetSelected()
        {
            return (_ippVm.CustomRollMaxSize?.Width > 0 || CurrentDevice.IsDesignJetDevice) ? true : false;
        }

        /// <summary>
        /// Photo jobs are first re-saved with the last selected settings and uploaded again. Other
        /// job types reuse remoteJob as given. A final render with no preview and no download
        /// follows, and each temporary file made on the way is added to DeleteList.
        /// </summary>
        async Task<PrintJobItem> FinalRenderToPrint(PrintJobItem remoteJob, PrintSettings printSettings)
        {
            _logger?.LogEnter("FinalRenderToPrint");

            if (PrintingJobType.Photo == _ippVm.JobType)
            {
                //Lets save the final rendered image
                _logger?.LogInfo(LogLevel.Info, "Save final rendered image");
                string savedimage = await _ippVm.SaveImageWithLastSelectedSettings();
                _ippVm.DeleteList.Add(savedimage);
                //Handle the design jet rotation in the final Image
                if (IsDesignJetSelected() && _ippVm.LastSelectedSettings.LastPrintSettings.OrientationId == OrientationSupported.LandScape)
                {
                    // In DesignJet mode, landscape photos are turned by 90 before upload, and the
                    // rotated copy becomes the image used from here on.
                    savedimage = await _ippVm.ItemToPrint.RotateAndSaveImage(savedimage, 90);
                    _ippVm.DeleteList.Add(savedimage);
                }

                string pdfGenerated = "";
                if (IsDesignJetSelected())
                {
                    pdfGenerated = await _ippVm.CreatePdfFromImage(savedimage);
                    _logger?.LogInfo(LogLevel.Info, "Upload final rendered image ");
                    _ippVm.DeleteList.Add(pdfGenerated);
                }
                // Returns null when DesignJet mode needed a PDF and none was made; SendPrint then
                // skips the IPP stage.
                if (IsDesignJetSelected() && string.IsNullOrEmpty(pdfGenerated))
                    return null;
                // A PDF is made only in DesignJet mode, so the "custom" media test matters only
                // together with one. For example, a non-DesignJet photo with custom media has an
                // empty pdfGenerated and uploads the image.
                if ((IsDesignJetSelected() || remoteJob.Media.Contains("custom")) && !string.IsNullOrEmpty(pdfGenerated))
                {
                    _logger?.LogInfo(LogLevel.Info, "Upload final rendered pdf ");
                    remoteJob = await UploadToStorage(pdfGenerated);
                }
                else
                {
                    remoteJob = await UploadToStorage(savedimage);
                }
            }
            //generate a render job
            remoteJob = await RenderFile(remoteJob, printSettings, false, false);

            // A missing JobLink is only logged; the job is returned either way, and SendPrint
            // decides by its JobRetrievalLink.
            if (!string.IsNullOrEmpty(remoteJob.JobLink))
            {
                _logger?.LogInfo(LogLevel.Info, " success JobLink :" + remoteJob.JobLink);
            }
            else
            {
                _logger?.LogError(" error getting JobLink");
            }
            return remoteJob;
        }


        /// <summary>
        /// Getting Capabilites from remote job for printer without open IPP connection
        /// </summary>
        /// <returns></returns>
        public PrinterCapabilites UpdateSettingsFromDefaults()
        {
            // Builds capabilities from the claimed printer settings without an IPP connection.
            // Only color modes, copies, document formats and print qualities are filled, and it
            // returns null when no printer settings are present. CurrentDeviceVm must be non-null.
            _logger?.LogEnter("");

            // try to collect all capabilites
            PrinterCapabilites printerCapabilites = null;
            if (CurrentDeviceVm.RemotePrinter?.claimedPrinterSettings != null)
            {
                var printSettings = CurrentDeviceVm?.RemotePrinter?.claimedPrinterSettings?.print_supported_settings;
                if (printSettings != null)
                {
                    printerCapabilites = new PrinterCapabilites();
                    printerCapabilites.ColorModesSupported = printSettings.color_options?.color_supported;
                    printerCapabilites.CopiesSupported = printSettings.copies_supported;
                    printerCapabilites.DocFormatSupported = printSettings.document_format_supported?.document_format;
                    printerCapabilites.PrintQualitiesSupported = printSettings.print_qualities?.print_quality;
                    _logger?.LogInfo(LogLevel.Info, "{printerCapabilites}");
                }
            }

            _logger?.LogExit("ret UpdateSettingsFromDefaults");
            return printerCapabilites;
        }

        /// <summary>
        /// The requested document will be rendered to job type target.
        /// </summary>
        /// <param name="remoteJob">existing remote job to use as entry</param>
        /// <param name="settings">user selected print settings</param>
        /// <param name="bPreview">Indicating if the rendered file is for preview</param>
        /// <param name="download">Indicating if the original code should download file</param>
        /// <returns>An IConnectedRemoteJob remote job entity</returns>
        public async Task<IConnectedRemoteJob> RenderFile(PrintJobItem remoteJob, PrintSettings settings, bool bPreview, bool download)
        {
            // The settings are applied to the RemoteJob property, not to the remoteJob parameter.
            // They reach this job only when both refer to the same object.
            _logger?.LogEnter("RenderFile");
            if (settings != null)
            {
                UpdateSettingsToRemoteJob(settings);
            }
            // A render job needs a logon and the job's DownloadLink, which becomes the source URI
            // sent to the service.
            if (remoteJob != null && LogonServiceActive.Instance != null && !string.IsNullOrEmpty(remoteJob.DownloadLink))
            {
                _logger?.LogInfo(LogLevel.Info, "Going to create render Job");

                Uri downloadLinkUri = new Uri(remoteJob?.DownloadLink);
                // Status is cleared before the request, so the loop below depends only on the
                // status the service returns.
                remoteJob.Status = string.Empty;
                remoteJob = await _deviceManager.ConnectedService.CreateRenderJob(LogonServiceActive.Instance, remoteJob, RemotePrinter, downloadLinkUri, bPreview);
                // Polls GetRenderJobStatus repeatedly, with no wait inside this method, until the
                // status is DONE. It stops early on cancellation, on ABORTED, or when the job has
                // no JobLink to poll.
                while (remoteJob.Status != "DONE")
                {
                    if (remoteJob != null && !string.IsNullOrEmpty(remoteJob.JobLink))
                    {
                        // A cancelled render leaves Status other than DONE, so nothing is
                        // downloaded below.
                        if (_ippVm.PrintJobCancelToken?.IsCancellationRequested == true)
                        {
                            break;
                        }

                        Uri jobLinkUri = new Uri(remoteJob?.JobLink);
                        remoteJob = await _deviceManager.ConnectedService.GetRenderJobStatus(LogonServiceActive.Instance, remoteJob, jobLinkUri);
                        // On ABORTED, error UI is set on the UI thread, and only when an ErrorCode
                        // is present. SRA022010 shows the password-not-supported prompt, the two
                        // codes below show the format error, and any other code shows the generic
                        // failure. An abort without a code shows nothing.
                        if(remoteJob.Status == "ABORTED")
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(() => {
                                if (!string.IsNullOrEmpty(remoteJob.ErrorCode))
                                {
                                    _ippVm.ShowPrintingInProgress = false;
                                    _logger?.LogInfo(LogLevel.Info, "RenderJob Errorcode " + remoteJob.ErrorCode);
                                    if(remoteJob.ErrorCode == "SRA022010")
                                    {
                                        _ippVm.PwdNotSupportedTitle = _ippVm.GetString("PwdNotSupportedTitle/Text");
                                        _ippVm.PwdNotSupportedMessage = _ippVm.GetString("PwdNotSupportedMessage/Text");
                                        _ippVm.ShowPasswordNotSupportedPrompt = true;
                                    }
                                    else if(remoteJob.ErrorCode == "SRA022030" || remoteJob.ErrorCode == "SRA022020") //PDF file has inconsisten glyphs mapping
                                    {
                                        _ippVm.FormatErrorString = _ippVm.GetString("IppPrint_FormatErrContent");
                                        _ippVm.ShowErrorPrompt = true;
                                        _ippVm.StatusMessage = _ippVm.GetString("IppPrint_FormatErrContent");
                                        
                                    }
                                    else
                                    {
                                        _ippVm.FormatErrorStringTitle = _ippVm.GetString("IppStatus_PrintJobFailed");
                                        _ippVm.FormatErrorString = _ippVm.GetString("IppPrint_ErrorTitle");
                                        _ippVm.ShowErrorPrompt = true;
                                        _ippVm.StatusMessage = _ippVm.GetString("IppStatus_PrintJobFailed");
                                    }
                                    
                                    
                                }
                            });
                            break;
                        }
                        // DONE without a retrieval link is changed back to SUBMITTED, so the loop
                        // keeps polling until the link appears.
                        if(remoteJob.Status == "DONE" && string.IsNullOrEmpty(remoteJob.JobRetrievalLink))
                        {
                            remoteJob.Status = "SUBMITTED";
                        }
                    }
                    else
                    {
                        // Without a JobLink there is nothing to poll, so the generic failure is
                        // shown and printing progress is hidden.
                        _ippVm.ShowPrintingInProgress = false;
                        _ippVm.FormatErrorStringTitle = _ippVm.GetString("IppStatus_PrintJobFailed");
                        _ippVm.FormatErrorString = _ippVm.GetString("IppPrint_ErrorTitle");
                        _ippVm.ShowErrorPrompt = true;
                        _ippVm.StatusMessage = _ippVm.GetString("IppStatus_PrintJobFailed");
                        _logger?.LogInfo(LogLevel.Info, "remoteJob.JobLink is null");
                        break;
                    }
                }

                _logger?.LogInfo(LogLevel.Info, "RemoteJob.Status :" + remoteJob.Status);
                // Downloads only when the render finished and the caller asked for it. For
                // example, LocalFilePath ".../Report.docx" becomes "Rendered_Report.pdf" in the
                // RenderedFiles folder, replacing any file already there. The path is added to
                // DeleteList.
                if (remoteJob.Status == "DONE")
                {
                    _logger?.LogInfo(LogLevel.Info, "RemoteJob Done");
                    if (download)
                    {
                        _logger?.LogInfo(LogLevel.Info, "Going to download");
                        var name = "Rendered_" + Path.GetFileName(remoteJob.LocalFilePath);
                        name = Path.ChangeExtension(name, ".pdf");
                        var storage = await _fileSystem.GetLocalStorageFolderAsync();
                        var renderedFilesFolder = await storage.CreateFolderAsync("RenderedFiles", JStorageCreationCollisionOption.OpenIfExists); 
                        var downloadedFile = await renderedFilesFolder.CreateFileAsync(name, JStorageCreationCollisionOption.ReplaceExisting);
                        remoteJob = await _deviceManager.ConnectedService.DownloadRenderedJob(remoteJob, downloadedFile);
                        RenderedHpFile = downloadedFile;
                        RenderedFileName = downloadedFile?.Path;
                        _ippVm.DeleteList.Add(RenderedFileName);
                        _logger?.LogInfo(LogLevel.Info, "RenderedFileName :" + RenderedFileName);
                    }
                }

            }
            else
            {
                _logger?.LogError("remote job not found or string.IsNullOrEmpty(remoteJob.StorageLink)");
            }

            _logger?.LogExit("RenderFile");
            return remoteJob;

        }

        /// <summary>
        /// This function is to create a RemotePrint Job, this job will be sent to device to process
        /// </summary>
        /// <param name="settings">user selected print settings</param>
        /// <returns>success</returns>
        public async Task<IConnectedRemoteJob> CreateJob(PrintSettings settings)
        {
            // Starts a non-preview render job from RemoteJob's DownloadLink with the given
            // settings. RemoteJob must be non-null and hold a link, since the Uri is built from
            // it. Unlike RenderFile, it does not poll, and it returns whatever status the service
            // gives.
            _logger?.LogEnter("");

            if (RemotePrinter != null && LogonServiceActive.Instance != null)
            {
                string previewLink = RemoteJob.DownloadLink; //download link will be in rendered state, use DownloadLink
                UpdateSettingsToRemoteJob(settings);
                RemoteJob = await _deviceManager.ConnectedService.CreateRenderJob(LogonServiceActive.Instance, RemoteJob, RemotePrinter, new Uri(previewLink), false);
                if (RemoteJob.Status == "SUBMITTED")
                {
                    _logger?.LogInfo(LogLevel.Info, "RemoteJob.Status " + RemoteJob?.Status);
                }
                else
                {
                    _logger?.LogInfo(LogLevel.Info, "RemoteJob.Status " + RemoteJob?.Status);
                }
            }

            return RemoteJob;
        }
        /// <summary>
        /// Helper function to update printer settings to PrintJob
        /// </summary>
        /// <param name="settings">user selected print settings</param>
        private void UpdateSettingsToRemoteJob(PrintSettings settings)
        {
            // Copies the chosen settings onto the RemoteJob property and does nothing if either is
            // null. AutoMediaSize is cleared on each call, so a value from an earlier call does
            // not remain.
            _logger?.LogEnter("UpdateSettingsToRemoteJob");
            if (settings != null && RemoteJob != null)
            {
                RemoteJob.Media = settings.MediaSizeId;
                RemoteJob.MediaSource = settings.MediaSourceId;
                RemoteJob.MediaType = settings.MediaTypeId;
                RemoteJob.PrintColorMode = settings.ColorModeId;
                RemoteJob.Copies = (int)settings.Copies;
                RemoteJob.OrientationRequested = (int)settings.OrientationId;
                RemoteJob.PrintQuality = (uint)settings.PrintQualityId;
                RemoteJob.Sides = settings.DuplexPrinting;
                RemoteJob.IsBorderless = settings.BorderLessEnabled;
                RemoteJob.PageRange = settings.PageRange;
                RemoteJob.AutoMediaSize = "";
                RemoteJob.IsDesignJet = CurrentDevice.IsDesignJetDevice;
                RemoteJob.JobImpressions = _ippVm?.JobImpressions ?? 1;
                RemoteJob.DocumentName = _ippVm?.CurrentFileName;
                // For any "auto" media size, orientation is set to 3. A roll source also looks up
                // the roll width for that source id. Document jobs then get a custom media name
                // built from that width.
                if (settings.MediaSizeId.Contains("auto"))
                {
                    if (settings.MediaSourceId.Contains("roll")) //for designJet, media size doc will be defined as rollWidth and ininity length
                    {
                        int rollWidth = _ippVm.RollWidthDictionary[settings.MediaSourceId];
                        // The width divided by 100 uses integer division before the cast, so 9144
                        // gives 91.
                        RemoteJob.RollWidthInCm = (float)(rollWidth / 100);
                        if(_ippVm.JobType == PrintingJobType.Document)
                        {
                            // For example, a roll width of 9144 gives 9144 / 2.54 / 100 = 36, so
                            // Media becomes "oe_custom_36x0in". Invariant formatting keeps a dot
                            // as the decimal separator whatever the locale.
                            double widthInInches = (double)rollWidth / 2.54 / 100;
                            int height = 0;
                            var mediaName = FormattableString.Invariant($"oe_custom_{widthInInches}x{height}in");
                            RemoteJob.AutoMediaSize = mediaName;
                            RemoteJob.Media = mediaName;
                        }
                        
                    }
                    RemoteJob.OrientationRequested = 3;
                }
            }
            _logger?.LogExit("UpdateSettingsToRemoteJob");
        }
        public string LocalFilePath { get; internal set; }

        /// <summary>
        /// Runs in two stages. First FinalRenderToPrint with the last selected settings; then, only
        /// if that produced a retrieval link, the IPP sequence of status, validate, create, send
        /// and close against CurrentDevice. Each cancellation checkpoint returns false at once.
        /// </summary>
        public async Task<bool> SendPrint(IConnectedRemoteJob remoteJob, IIppJobInfo jobInfo, CancellationToken cancelToken)
        {
            _logger?.LogEnter("Send Print");
            RemoteJob = remoteJob;
            bool success = false;
            IConnectedRemoteJob renderJob = null;
            //Upload the rendered job
            if (RemoteJob != null && jobInfo != null)
            {
                jobInfo.DocFormat = "";
                renderJob = await FinalRenderToPrint(RemoteJob, (PrintSettings)_ippVm.LastSelectedSettings.LastPrintSettings);
                if (renderJob != null)
                {
                    _logger?.LogInfo(LogLevel.Info, "RemoteJob Success");
                    if (!string.IsNullOrEmpty(renderJob.JobRetrievalLink))
                        jobInfo.DocumentUri = renderJob.JobRetrievalLink;
                }
                if (cancelToken.IsCancellationRequested)
                    return false;
            }
            // Every way of reaching the else branch below logs the same "ipp job is null" message,
            // including a render with no retrieval link.
            if (RemoteJob != null && _deviceManager != null && jobInfo != null && renderJob != null && !string.IsNullOrEmpty(renderJob.JobRetrievalLink))
            {
                _logger?.LogInfo(LogLevel.Info, "Update job info from remote job");
                // jobInfo is replaced by what the service returns for the passed remoteJob, so the
                // fields set after this line are applied to that returned object.
                jobInfo = _deviceManager.ConnectedService.UpdateJobInfoFromRemoteJob(remoteJob, jobInfo);
                if (!string.IsNullOrEmpty(renderJob?.JobRetrievalLink))
                    jobInfo.DocumentUri = renderJob?.JobRetrievalLink;
                jobInfo.DocFormat = "";
                jobInfo.PrintJobRetrieval = renderJob?.JobLink;
                // -1 marks the job as not yet created; the CreateJob result is checked against it
                // below.
                jobInfo.jobID = -1;
                jobInfo.cts = _ippVm.PrintJobCancelToken;
                jobInfo.jobImpressions = _ippVm.JobImpressions;
                jobInfo.releaseIntent = GetReleaseIntent();
                if (string.IsNullOrEmpty(jobInfo.DocumentUri))
                {
                    _logger?.LogError("jobInfo.DocumentUri : " + jobInfo.DocumentUri);
                    success = false;
                    _logger?.LogExit($"success:{success}");
                    return success;
                }
                if (cancelToken.IsCancellationRequested)
                    return false;
                // If the IPP status request fails, success stays false and no further step runs.
                success = await _deviceManager.DeviceOperationService.GetIppStatus(CurrentDevice, true);
                if (success)
                {
                    _logger?.LogInfo(LogLevel.Info, "Got Ipp Status");
                    success = false;
                    if (cancelToken.IsCancellationRequested)
                        return false;
                    // The validation result is only logged; CreateJob runs whatever it returns,
                    // and the later steps set success again.
                    success = await _deviceManager.DeviceOperationService.ValidateJob(CurrentDevice, jobInfo, true);
                    _logger?.LogInfo(LogLevel.Info, $"Job validated ret:{success}");
                    if (cancelToken.IsCancellationRequested)
                        return false;
                    jobInfo = await _deviceManager.DeviceOperationService.CreateJob(CurrentDevice, jobInfo, true);
                    if (jobInfo.jobID != -1)
                    {
                        _logger?.LogInfo(LogLevel.Info, "Got job info");
                        // The device job's id, URI and links are copied back onto remoteJob, so
                        // the stored entry matches the job the printer accepted.
                        remoteJob.JobID = jobInfo.jobID;
                        remoteJob.JobName = "HpSmart-" + jobInfo.DocumentName;
                        remoteJob.JobUriLink = jobInfo.jobUri;
                        remoteJob.JobLink = jobInfo.PrintJobRetrieval;
                        remoteJob.DownloadLink = jobInfo.DocumentUri;
                        remoteJob.DocumentName = jobInfo.DocumentName;

                        success = await _deviceManager.DeviceOperationService.SendJob(CurrentDevice, jobInfo, true);
                        if (success)
                        {
                            _logger?.LogInfo(LogLevel.Info, "Send job Done");
                            var _jobStorage = new ConnectedRemoteJobStorage();
                            if (_jobStorage != null)
                            {
                                _logger?.LogInfo(LogLevel.Info, "Going to load current job info from file");
                                // The entry is added only after the existing job list loads; if
                                // loading fails, nothing is saved, but the job is still closed.
                                // StatusID gets the fixed value 30003u, and the file name from the
                                // view model wins over the IPP document name.
                                if (await _jobStorage.Load(_fileSystem, false))
                                {
                                    _logger?.LogInfo(LogLevel.Info, "Going to save Job info to file");
                                    remoteJob.StatusID = 30003u;
                                    remoteJob.DocumentName = string.IsNullOrEmpty(_ippVm.CurrentFileName) ? jobInfo.DocumentName : _ippVm.CurrentFileName;
                                    _jobStorage.AddEntry(remoteJob);
                                    await _jobStorage.Save(_fileSystem);
                                    _logger?.LogInfo(LogLevel.Info, "Saved Job info to file");
                                }
                            }
                            // CloseJob decides the final result after a successful send.
                            success = await _deviceManager.DeviceOperationService.CloseJob(CurrentDevice, jobInfo, true);
                            if (success)
                            {
                                success = true;
                                _logger?.LogInfo(LogLevel.Info, "Sent job sucess");
                            }
                            else
                            {
                                success = false;
                                _logger?.LogError("didnt close job");
                            }
                        }
                        else
                        {
                            success = false;
                            _logger?.LogError("send print job failed");
                        }
                    }
                    else
                    {
                        success = false;
                        _logger?.LogError("no job id from create job");
                    }
                }
            }
            else
            {
                success = false;
                _logger?.LogError("ipp job is null");
            }
            _logger?.LogExit($"success:{success}");
            return success;
        }
        /// <summary>
        /// Maps the private pickup option to the IPP release intent. Both release modes give
        /// "hold", print-when-private gives "auto", and any other option, or none, gives an empty
        /// string.
        /// </summary>
        string GetReleaseIntent()
        {
            if (PrivatePickupMode.releaseWhenPrivateMode == _ippVm.PrivatePickupOption?.IppIdentifier ||
                PrivatePickupMode.releaseWhenLocalAuthentication == _ippVm.PrivatePickupOption?.IppIdentifier)
                return "hold";
            if (PrivatePickupMode.printWhenPrivateMode == _ippVm.PrivatePickupOption?.IppIdentifier)
                return "auto";
            return "";
        }

        /// <summary>
        /// This method and the four below pass CurrentDevice and ShouldPrintRemotely() to the
        /// device operation service, which then chooses between the remote path and the direct IPP
        /// path.
        /// </summary>
        public async Task<bool> GetPrinterCapabilities(Action<PrinterCapabilites> setCapabilities)
        {
            return await _deviceManager.DeviceOperationService.GetPrinterCapabilities(CurrentDevice, setCapabilities, ShouldPrintRemotely());
        }

        public async Task<bool> GetPrinterReadyCapabilities(Action<List<IMediaCollection>> setMediaColReadyAttributes)
        {
            return await _deviceManager.DeviceOperationService.GetPrinterReadyCapabilities(CurrentDevice, setMediaColReadyAttributes, ShouldPrintRemotely());
        }

        public async Task<bool> IsPrinterAcceptingJobs()
        {
           return await _deviceManager.DeviceOperationService.IsPrinterAcceptingJobs(CurrentDevice, ShouldPrintRemotely());
        }

        public Task<IIppJobInfo> CreateJobInfo()
        {
            return _deviceManager.DeviceOperationService.CreateJobInfo(CurrentDevice, ShouldPrintRemotely());
        }

        public async Task<bool> CancelPrintJob(IIppJobInfo job)
        {
            return await _deviceManager.DeviceOperationService.CancelPrintJob(CurrentDevice, job, ShouldPrintRemotely());
        }

        /// <summary>
        /// Holds one message string for binding. MessageText is an auto-property, so setting it
        /// raises no change notification.
        /// </summary>
        public class MessageItemContainer : BindableBase
        {
            public string MessageText { get; set; }
            public MessageItemContainer()
            {
            }
        }

    }
}
