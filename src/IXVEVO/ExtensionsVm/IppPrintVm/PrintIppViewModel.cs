/*
 * A partial view model that turns a file chosen for IPP printing on macOS into preview items and
 * keeps the temporary files this needs. PrintAsync(jobType, file) builds a PrintPdfItem for
 * document jobs and a PrintIppItem for the job. For a locked PDF it first asks for a password.
 * Once the PDF is unlocked, it copies the pages into a new file in the temp folder and then hands
 * off to the PrintAsync overload that takes a bool. PrintDocumentAsync renders every PDF page into
 * an image file and fills DocPageList for page-by-page preview. The CreateNewDocFrom methods write
 * page subsets of the held PDF to the temp folder, and Cleanup reports the result through the
 * print callback, drops image references, deletes rendered and listed files and removes the temp
 * folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;

using IXVEVO.ExtensionViewModels.CommonUi;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Definitions;
using System.IO;
using CoreGraphics;
using IXVEVO.HPDrLib;
using System.Net.Http;
using AppKit;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public partial class PrintIppViewModel : BindableBase
    {
        #region fields
        #region nonobservable
        private string _tempfolder;

        /// <summary>
        /// The PDF opened by PrintAsync for document jobs, checked for a password and permissions,
        /// and used as the page source by CreateNewDocFromPages and CreateNewDocFromCurrentPage.
        /// PrintAsync opens it only while it is null and otherwise reuses the instance it already
        /// holds.
        /// </summary>
        private PdfKit.PdfDocument _lockedPdfDocument;

        internal const int RF_PHOTO = 71;

        internal const int RF_PDF = 609;

        const string PRINT_OPERATION_STATUS_RESOURCES_PATH_WP8 = "IppStatus_";

        const string PRINT_JOB_STATE_RESOURCES_PATH_WP8 = "PrintJobState_";

        readonly IResourceInstance _resourceInstance;

        readonly IShellTitleBar _shellTitleBar;

        readonly ILogHelper _logger;

        PrintingJobType _localJobType;

        readonly IAppSettings _appSettings;

        private IDeviceStatus _deviceStatus;

        private IHPFileSystem _fileSystem;

        private IDeveloperSettings _devSettings;

        private IHttpProvider _httpProvider;

        private IHPSystemUtilities _hpSystemUtilities;

        private readonly SupportedMediaSizes _supportedMediaSizes;

        private readonly SupportedPhotoSizes _supportedPhotoSizes;

        private readonly OrientationMapping _orientationMapping;

        private readonly SupportedMediaTypes _supportedMediaTypes;

        private readonly SupportedMediaSources _supportedMediaSources;

        private readonly PrintQualityMapping _printQualityMapping;

        private readonly ColorModeMapping _colorModeMapping;

        private bool _mediaTypesAvailable;

        ClaimedPrinterSettings _claimedPrinterSettings;

        IIppBorderLessMode _borderLessMode;

        readonly BorderLessModeMapping _borderLessModeMapping;

        IIppPrivatePickupMode _privatePickupMode;

        private readonly PrivatePickupModeMapping _privatePickupMapping;

        private readonly DuplexPrintingMapping _duplexPrintingMapping;

        private readonly RangePrintingMapping _rangePrintingMapping;

        private readonly FitPageMapping _fitPageMapping;
        #endregion

        #region observable contracts
        IIppOrientation _orientation;

        IIppMediaSize _mediaSize;

        IIppPhotoSize _photoSize;

        IIppFitPage _fitPage;

        IIppMediaType _mediaType;

        IIppMediaSource _mediaSource;

        IIppPrintQuality _printQuality;

        IIppColorMode _colorMode;

        IIppDuplexPrinting _duplexPrinting;

        IIppRangePrinting _rangePrinting;

        private bool _docRenderingStarted;

        private bool _docRendered;

        private bool _settingsRetrievalStarted;

        private bool _settingsRetrieved;
        #endregion

        #region observable xaml

        private string _pageCountMessage;

        private string _jobState;

        private bool _printOpStop;

        private int _jobStateNum;

        private bool _isCancelEnabled;

        private bool _isPrintEnabled;

        private bool _isPrivatePickup;

        private bool _isPrintVisible;

        private bool _isDoneVisible;

        private string _printerButtonString;

        private string _printerBusyString;

        private string _pageCountString;

        private string _printJobFailedString;

        private string _printInProgressString;

        private string _printJobCompletedString;

        private bool _isCancelVisible;

        private int _numberOfPages;

        private int _numberOfPagesInPdf;

        private IPageDescription _currentPageDescription;

        #endregion

        #region observable Non XAML
        private const int MAX_PRINTDPI = 96;

        private ObservableCollection<IPrintPdfItem> _selectedPdfImages;

        private IPageDescription _savePageDescription;

        private PrintBasicTaskHandle _printBasicTask;

        private string _numberOfCopiesText;

        private string _pageRangeErrorMessage;

        private string _rangeMessageColor;
        #endregion

        #region member variables
        private ushort _numberOfCopies;

        private bool _retryConnectingPrinter;

        private bool _showCustomSizeOption;

        private string _customSizeWidth;

        private string _customSizeWidthPlaceholderText;

        private string _customSizeHeight;

        private string _customSizeHeightPlaceholderText;

        private object _bmpImageSource;
        #endregion

        #endregion

        #region properties

        private bool _showPageRange;

        private bool _singleOptionInDuplex;

        private bool _borderlessOptionAvailable;

        public Dictionary<string, int> RollWidthDictionary;
        public Dictionary<string, int> RollPrintableWidthDictionary;
        /// <summary>
        /// Read-only view of the held PDF; it stays null until PrintAsync has run for a document
        /// job.
        /// </summary>
        public PdfKit.PdfDocument PDFDocument { get { return _lockedPdfDocument; } }
        public IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSize OriginalImageRect { get; internal set; }
        /// <summary>
        /// Cleanup deletes every file path in this set.
        /// </summary>
        public HashSet<string> DeleteList;
        public IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSizeF CustomMediaMinSize;
        public IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSizeF CustomMediaMaxSize;
        public IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSizeF CustomRollMinSize;
        public IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSizeF CustomRollMaxSize;
        public List<IIppMediaSize> CustomSizeCollection;
        private string _customSizeWidthToolTipText;
        private string _customSizeHeightToolTipText;
        private bool _showAddCustomSizeGrid;
        private string _customSizeLink;
        private string _customHeightMismatchMessage;
        private bool _showCustomHeightMismatch;
        private bool _showCustomWidthMismatch;
        private string _customWidthMismatchMessage;

        /// <summary>
        /// Width of the roll.
        /// </summary>

        private bool _isRollSelected;

        /// <summary>
        /// Written by SetImageRectForRoll; its floored value becomes the item's RollHeight.
        /// </summary>
        public float PrintableHeight { get; set; }

        private bool _privatePickupOptionAvailable;

        private bool _privatePickupOptionEnable;

        private IIppPrivatePickupMode _privatePickupOption;
        #endregion

        #region Methods

        /// <summary>
        /// Copies the chosen file into the temp folder so printing works on a private copy.
        /// LocalPrintFilePath is first set to OriginalPrintFilePath, so a null argument just falls
        /// back to the previously recorded original path and copies nothing.
        /// </summary>
        public async Task CopyFileTolocalStorage(IHPFile fileSelected)
        {
            LocalPrintFilePath = OriginalPrintFilePath;
            if (fileSelected != null)
            {
                OriginalPrintFilePath = fileSelected.Path;
                // Chained awaits: look up the temp folder, create a file with the same name
                // (ReplaceExisting, so choosing a file of the same name again overwrites the
                // earlier copy), then wrap that path as an HPFile to copy into.
                HPFile tempFile = (HPFile)await HPFile.FromPathAsync((await(await _fileSystem.GetFolderFromPathAsync(GetTempFolderPath())).CreateFileAsync(fileSelected.Name, JStorageCreationCollisionOption.ReplaceExisting)).Path, _logger);
                await fileSelected.CopyAsync(tempFile);
                LocalPrintFilePath = tempFile.Path;
            }
        }

        /// <summary>
        /// Sets roll-printing data on ItemToPrint from the current media source. It relies on
        /// OriginalImageRect having been set first through SetOriginalImageRect. A roll source with
        /// a non-photo job, or a null MediaSource, leaves the item unchanged.
        /// </summary>
        public void SetImageRectForRoll()
        {
            // The match uses string.Contains, which is ordinal and case-sensitive, so only
            // identifiers containing lowercase "roll" count as roll media.
            if (MediaSource != null && MediaSource.IppIdentifier.Contains("roll") && JobType == PrintingJobType.Photo)
            {
                bool shouldrotate;
                // ImageGetPrintableHeight receives the image size and the roll width, returns the
                // height to use and reports through shouldrotate whether the image must be turned.
                PrintableHeight = ImageGetPrintableHeight((int)OriginalImageRect.Width, (int)OriginalImageRect.Height, RollWidth, RollWidth + 5, out shouldrotate);
                if (ItemToPrint != null)
                {
                    // Floor before the int cast always rounds down; for example, a printable
                    // height of 1234.7 gives a RollHeight of 1234.
                    ItemToPrint.RollHeight = (int)Math.Floor(PrintableHeight);
                    ItemToPrint.ShouldRotate = shouldrotate;
                    ItemToPrint.IsRoll = true;
                }
            }
            else if (MediaSource != null && !MediaSource.IppIdentifier.Contains("roll"))
            {
                // For sheet media the roll flags are reset, so a switch away from a roll source
                // clears rotation that an earlier roll selection set.
                if (ItemToPrint != null)
                {
                    ItemToPrint.ShouldRotate = false;
                    ItemToPrint.IsRoll = false;
                }
            }
        }

        /// <summary>
        /// Records the source image size that SetImageRectForRoll uses for its roll height
        /// calculation.
        /// </summary>
        public void SetOriginalImageRect(uint width, uint height)
        {
            OriginalImageRect = new IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSize(width, height);
        }

        /// <summary>
        /// Cleans the object references to satisfy the GC.
        /// </summary>
        public async Task Cleanup()
        {
            // The outcome is reported first. When CustomPrintArguments exists, only its callback
            // is used, and only if it is an Action<bool>; PrintCallback is used only when there
            // are no custom arguments.
            if (CustomPrintArguments != null)
            {
                (CustomPrintArguments?.PrintCallback as Action<bool>)?.Invoke(PrintSucceeded);
            }
            else
            {
                PrintCallback?.Invoke(PrintSucceeded);
            }

            // Document jobs hold a rendered image per page, so their bitmap and writeable image
            // references are dropped and the page files written by PrintDocumentAsync are deleted.
            if (null != PdfToPrint
                && this.JobType == IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.PrintingJobType.Document)
            {
                PdfToPrint.BmpImageSource = null;
                PdfToPrint.WriteableImage = null;
                if (null != PdfToPrint.PrintImageItem)
                {
                    PdfToPrint.PrintImageItem.BmpImageSource = null;
                    PdfToPrint.PrintImageItem.WriteableImage = null;
                }

                ItemToPrint = null;
                if (null != DocPageList && DocPageList.Count > 0)
                {
                    foreach (var docPage in DocPageList)
                    {
                        // Each page is handled in its own try block, so a page that cannot be
                        // deleted is only logged and the remaining pages are still processed.
                        try
                        {
                            docPage.DocImageSource = null;
                            if (null != docPage.DocPageFile)
                            {
                                await docPage.DocPageFile.DeleteAsync();
                            }                           
                        }
                        catch (Exception ex)
                        {
                            _logger.LogException(" OnNavigatingFrom ignore Get/Delete FileAsync exception " + docPage.DocPageFile?.Path, ex);
                        }
                    }
                    // Clearing the list after the loop keeps the collection from being changed
                    // while it is being enumerated.
                    DocPageList.Clear();
                }

                PdfToPrint.PrintImageItem = null;
                PdfToPrint = null;
            }

            if (null != JobInfo)
            {
                JobInfo = null;
            }

            if (null != DeleteList)
            {
                if (DeleteList?.Count > 0)
                {
                    foreach (string file in DeleteList)
                    {
                        IHPFile hPFile = await HPFile.FromPathAsync(file, _logger);
                        await hPFile.DeleteAsync();
                    }
                }
            }
            // Removing the temp folder also discards the copy from CopyFileTolocalStorage, the
            // unlocked PDF from PrintAsync and the files from the CreateNewDocFrom methods,
            // because they all live under GetTempFolderPath.
            Foundation.NSError err;

            Foundation.NSFileManager.DefaultManager.Remove(GetTempFolderPath(), out err);
        }

        /// <summary>
        /// Wraps one image file into a one-page PDF and returns the PDF's path. On an exception it
        /// logs the error and returns an empty string, so callers must check for "" before using
        /// the result.
        /// </summary>
        internal async Task<string> CreatePdfFromImage(string newfile)
        {
            try
            {
                _logger.LogEnter();

                // The output is named after the image in the system temp directory rather than the
                // view model's temp folder; for example, "/a/photo.jpg" becomes Path.GetTempPath()
                // + "photo.pdf".
                var newPdf = Path.GetFileNameWithoutExtension(newfile) + ".pdf";
                var newFilePath = Path.GetTempPath() + newPdf;

                // Creating a PDF from the image.
                var pdfDocument = new PdfKit.PdfDocument();

                using var image = new NSImage(newfile);
                var pdfPage = new PdfKit.PdfPage(image);

                // The new document is empty, so the page is inserted at index 0.
                pdfDocument.InsertPage(pdfPage, 0);
                pdfDocument.Write(newFilePath);
                return newFilePath;
            }
            catch (Exception ex)
            {
                _logger.LogException(" CreatePdfFromImage exception ", ex);
            }

            _logger.LogExit();
            await Task.Delay(0);

            return "";
        }

        /// <summary>
        /// Builds preview items for a file that needs no lock or permission checks and passes
        /// straight to PrintAsync(jobType, true). Unlike PrintAsync(jobType, file), it does not set
        /// JobType and does not clear PdfToPrint for non-document jobs.
        /// </summary>
        public async Task PrintNonPdfDocAsync(PrintingJobType jobType, HPFile file)
        {
            _logger.LogEnter("PrintNonPdfDocAsync " + jobType.ToString() + " " + file.Path);

            // WaitingForData stays true for the whole preparation and is reset only after the
            // print step returns.
            WaitingForData = true;

            LocalPrintFilePath = file.Path;
            if (jobType == PrintingJobType.Document)
            {
                InputString = string.Empty;
                PdfToPrint = new PrintPdfItem(file, _fileSystem, _logger, this, true);
            }

            // IppCopiedFilePath is the file's own path here, because LocalPrintFilePath was just
            // set to it.
            ItemToPrint = new PrintIppItem(file, _logger, jobType, this)
            {
                LastSavedSettings = _lastSelectedSettings,
                IppCopiedFilePath = LocalPrintFilePath,
                MediaColReady = this.MediaColReady

            };

            await PrintAsync(jobType, true);

            WaitingForData = false;
        }

        /// <summary>
        /// Prepares a file for printing and returns whether printing went ahead. It returns false
        /// when the PDF is locked (the password box is shown), when an unlocked PDF forbids copying
        /// or printing, when the empty-page check fails, or when a non-document image fails
        /// validation. Only on true does it call the PrintAsync(jobType, false) overload.
        /// </summary>
        public async Task<bool> PrintAsync(PrintingJobType jobType, HPFile file) 
        {
            _logger.LogEnter("PrintAsync " + jobType.ToString()
                + " " + file.Path);

            bool okToPrint = true;

            LocalPrintFilePath = file.Path;

            if (jobType == PrintingJobType.Document)
            {
                InputString = string.Empty;
                PdfToPrint = new PrintPdfItem(file, _fileSystem, _logger, this);
            }
            else
            {
                PdfToPrint = null;
            }

            ItemToPrint = new PrintIppItem(file, _logger, jobType, this)
            {
                LastSavedSettings = _lastSelectedSettings,
                IppCopiedFilePath = string.IsNullOrEmpty(LocalPrintFilePath) ? file.Path : LocalPrintFilePath,
                MediaColReady = this.MediaColReady
            };

            // JobType is set here and later decides whether Cleanup runs the document-specific
            // release and page-file deletion.
            JobType = jobType;

            if (jobType == PrintingJobType.Document)
            {
                if (_lockedPdfDocument == null)
                {
                    _lockedPdfDocument = new PdfKit.PdfDocument(Foundation.NSUrl.FromFilename(file.Path));
                }

                // A locked PDF needs a password, so the password box is enabled and the method
                // stops without printing.
                if (_lockedPdfDocument.IsLocked)
                {
                    PasswordBoxEnabled = true;
                    okToPrint = false;
                }
                else
                {
                    // Only a PDF that was locked earlier takes this path. Once the held document
                    // is no longer locked, the next call finds PasswordBoxEnabled still set and
                    // rebuilds everything from an unencrypted copy. A PDF that opens unlocked is
                    // printed from its own file.
                    if (PasswordBoxEnabled)
                    {
                        PasswordBoxEnabled = false;

                        // Both permissions are needed. The pages are copied one by one into a new
                        // document that has no password, and that document is written to the temp
                        // folder under CurrentFileName.
                        if (_lockedPdfDocument.AllowsCopying && _lockedPdfDocument.AllowsPrinting)
                        {
                            var tmpFolder = GetTempFolderPath();
                            LocalPrintFilePath = Path.Combine(tmpFolder, CurrentFileName);
                            var unlockedPdfDocument = new PdfKit.PdfDocument();
                            for (int index = 0; index < _lockedPdfDocument.PageCount; index++)
                            {
                                var page = _lockedPdfDocument.GetPage(index);
                                unlockedPdfDocument.InsertPage(page, index);
                            }
                            unlockedPdfDocument.Write(LocalPrintFilePath);
                            // The written copy is read back as a file object so CurrentFileName
                            // and the rebuilt items refer to the unencrypted file.
                            IHPFile fileWithoutPassword = await _fileSystem.GetFileFromPathAsync(LocalPrintFilePath);

                            // Save the file name
                            CurrentFileName = fileWithoutPassword.Name;

                            if (jobType == PrintingJobType.Document)
                            {
                                InputString = string.Empty;
                                PdfToPrint = new PrintPdfItem((HPFile)fileWithoutPassword, _fileSystem, _logger, this, false);

                                // Counts pages of the source PDF that have no text characters and
                                // compares that count with the number of empty pages PdfToPrint
                                // reports from GetNumberOfEmptyRenderedPages. For example, a
                                // 5-page PDF with 2 textless pages and 3 empty rendered pages
                                // fails (3 != 2 and 2 != 5). A PDF whose 5 pages are all textless
                                // skips the check.
                                int emptyPages = 0; 
                                for (int index = 0; index < _lockedPdfDocument.PageCount; index++)
                                {
                                    if (_lockedPdfDocument.GetPage(index).CharacterCount == 0)
                                    {
                                        emptyPages++;
                                    }
                                }
                                if (PdfToPrint.GetNumberOfEmptyRenderedPages() != emptyPages && emptyPages != _lockedPdfDocument.PageCount)
                                {
                                    FormatErrorStringTitle = GetString("EncryptedPdfNotSupportedTitle.Text");
                                    FormatErrorString = GetString("EncryptedPdfNotSupportedMessage.Text");
                                    ShowErrorPrompt = true;
                                    okToPrint = false;
                                }
                            }
                            else
                            {
                                PdfToPrint = null;
                            }

                            // ItemToPrint is rebuilt for the unencrypted file even when an error
                            // was flagged above; in that case okToPrint is already false, so
                            // nothing is printed.
                            ItemToPrint = new PrintIppItem(fileWithoutPassword, _logger, jobType, this)
                            {
                                LastSavedSettings = _lastSelectedSettings,
                                IppCopiedFilePath = string.IsNullOrEmpty(LocalPrintFilePath) ? fileWithoutPassword.Path : LocalPrintFilePath,
                                MediaColReady = this.MediaColReady
                            };
                        }
                        else if (!_lockedPdfDocument.AllowsCopying || !_lockedPdfDocument.AllowsPrinting)
                        {
                            FormatErrorStringTitle = GetString("EncryptedPdfNotSupportedTitle.Text");
                            FormatErrorString = GetString("EncryptedPdfNotSupportedMessage.Text");
                            ShowErrorPrompt = true;
                            okToPrint = false;
                        }
                    }
                }
            }
            else
            {
                // Non-document jobs are checked with ValidateImage and a 0×0 size; a failed check
                // stops the job.
                bool validate = await ItemToPrint.ValidateImage(new IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSize(0, 0));

                if (!validate)
                {
                    _logger.LogExit("PrintAsync validateimage failed");
                    okToPrint = false;
                }
            }

            if (okToPrint)
            {
                await PrintAsync(jobType, false);
            }

            return okToPrint;
        }

        /// <summary>
        /// Will save the image by getting the last selected saved settings
        /// then async.
        /// </summary>
        /// <returns>The with last selected settings.</returns>
        public async Task<string> SaveImageWithLastSelectedSettings()
        {
            await SaveImageAsync();

            // Returns null when no item is prepared.
            return ItemToPrint?.SavedImageName;
        }

        public async Task<byte[]> ReadFileToBytesAsync(IHPFile file)
        {
            byte[] fileBytes = null;
            await Task.Delay(0);
            return fileBytes;
        }

        /// <summary>
        /// Preload preview image while the user is copying
        /// </summary>
        /// <param name="redraw"></param>
        /// <returns></returns>
        public async Task RecreatePreview(bool redraw = false)
        {
            // Does nothing until an item exists and the view model is Initialized. The Print
            // button is disabled while the preview is rebuilt with the current settings through
            // the PrintAsync(jobType, false) overload.
            if (ItemToPrint != null && Initialized)
            {
                IsPrintEnabled = false;
                ItemToPrint.LastSavedSettings = _lastSelectedSettings;
                if (redraw)
                {
                    // Redraw is only ever set to true here; a call without redraw leaves the
                    // item's current flag as it is.
                    ItemToPrint.Redraw = true;
                }

                await PrintAsync(LastSelectedSettings.LastPrintJobType, false);
            }
        }

        #region Private Methods

        /// <summary>
        /// Will return the size of the file in MBytes.
        /// </summary>
        /// <returns>The file size in MB.</returns>
        private async Task<double> GetFileSizeInMBytes(IXVEVO.Jarvis.Storage.IHPFile file)
        {
            await Task.Delay(0);

            try
            {
                // Bytes are divided by 1024 twice in float; for example, 3,145,728 bytes gives
                // 3.0.
                return new System.IO.FileInfo(file.Path).Length / 1024f / 1024f;
            }
            catch (Exception e)
            {
                _logger.LogError("Unable to read file size : " + e);
            }

            // A file that cannot be read also yields 0, which a caller cannot tell apart from an
            // empty file.
            return 0;
        }

        /// <summary>
        /// Renders each PDF page into an image file, wraps it in a PrintIppItem for preview and
        /// adds it to DocPageList. It then shows the first page with a page-count message. The
        /// method returns at once when no PdfToPrint exists. If page 0 does not render, the list
        /// stays empty and no preview is set.
        /// </summary>
        private async Task PrintDocumentAsync()
        {
            if (null == PdfToPrint)
                return;

            _logger.LogEnter("PrintDocumentAsync");

            DocPageList.Clear();
            IsDoneVisible = false;
            try
            {
                IsLastPagePrinting = false;

                // Every page is rendered to fit the media size of the currently saved MediaSizeId.
                RectSizeF pagelimit = GetMediaSize(ItemToPrint.LastSavedSettings.LastPrintSettings.MediaSizeId);

                _logger.LogInfo(LogLevel.Level3, "PrintDocumentAsync pdf path=" + PdfToPrint.ImagePath);
                if (await PdfToPrint.RenderPdfPage(0, (RectSize)pagelimit, true))
                {
                    // The same image path is opened twice; page0 is stored as the page's file for
                    // later deletion, and tmp feeds the preview item.
                    var page0 = await _fileSystem.GetFileFromPathAsync(PdfToPrint.PrintImageItem.ImagePath);
                    _logger.LogInfo(LogLevel.Level3, "PrintDocumentAsync image path=" + PdfToPrint.PrintImageItem.ImagePath);

                    var tmp = await _fileSystem.GetFileFromPathAsync(PdfToPrint.PrintImageItem.ImagePath);

                    // PDF preview
                    PrintIppItem ippItem0 = new PrintIppItem(tmp, _logger, PrintingJobType.Document, this)
                    {
                        LastSavedSettings = ItemToPrint.LastSavedSettings,
                        ShouldRotate = LastSavedSettings.LastPrintSettings.OrientationId == OrientationSupported.LandScape,
                        MediaColReady = this.MediaColReady
                    };

                    // An NSImage is loaded only when validation passes; otherwise the page takes
                    // whatever BmpImageSource the item already holds.
                    if (await ippItem0.ValidateImage(new IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSize(0, 0), false))
                    {
                        ippItem0.BmpImageSource = new AppKit.NSImage(ippItem0.ImagePath);
                    }

                    DocPageList.Add(
                        new DocumentPage()
                        {
                            DocPageFile = page0,
                            DocImageSource = (NSImage)ippItem0.BmpImageSource,
                            MediaSizePixels = new CoreGraphics.CGSize((float)ippItem0.WriteableImagePixelSize.Width, (float)ippItem0.WriteableImagePixelSize.Height)
                        });

                    if (1 < PdfToPrint.PageCount)
                    {
                        for (uint index = 1; index < PdfToPrint.PageCount; index++)
                        {
                            // Cancellation is checked before each page from the second one on. A
                            // break leaves DocPageList holding only the pages rendered so far, and
                            // the first page is still shown below.
                            if (null != PrintJobCancelToken && PrintJobCancelToken.IsCancellationRequested)
                            {
                                StatusMessage = GetStatusMessage(0, "PrintJobCanceled");
                                break;
                            }

                            await PdfToPrint.RenderPdfPage(index, (RectSize)pagelimit, true);
                            _logger.LogInfo(LogLevel.Level3, "PrintDocumentAsync " + index.ToString() + "image path=" + PdfToPrint.PrintImageItem.ImagePath);

                            // Detailed preview of images separated by PDF pages
                            var pageTmp = await _fileSystem.GetFileFromPathAsync(PdfToPrint.PrintImageItem.ImagePath);

                            PrintIppItem ippItemTmp = new PrintIppItem(pageTmp, _logger, PrintingJobType.Document, this)
                            {
                                LastSavedSettings = ItemToPrint.LastSavedSettings,
                                ShouldRotate = LastSavedSettings.LastPrintSettings.OrientationId == OrientationSupported.LandScape,
                                MediaColReady = this.MediaColReady
                            };

                            _logger?.LogInfo(LogLevel.Level10, "PrintDocumentAsync Total Memory before GenerateImage: " + GC.GetTotalMemory(false));

                            if (await ippItemTmp.ValidateImage(new IXVEVO.ExtensionsVm.IppPrintVm.Abstractions.RectSize(0, 0), false))
                            {
                                ippItemTmp.BmpImageSource = new AppKit.NSImage(ippItemTmp.ImagePath);
                            }

                            _logger?.LogInfo(LogLevel.Level10, "PrintDocumentAsync Total Memory after GenerateImage: " + GC.GetTotalMemory(false));

                            DocPageList.Add(
                                new DocumentPage()
                                {
                                    DocPageFile = pageTmp,
                                    DocImageSource = (NSImage)ippItemTmp.BmpImageSource,
                                    MediaSizePixels = new CoreGraphics.CGSize((float)ippItemTmp.WriteableImagePixelSize.Width, (float)ippItemTmp.WriteableImagePixelSize.Height)
                                });
                        }
                        // CurrentPageNumber is zero-based, and the message shows it one-based; for
                        // a 4-page document the page-count string receives 1 and 4.
                        CurrentPageNumber = 0;

                        BmpImageSource = DocPageList[0].DocImageSource;
                        PageCountMessage = string.Format(_pageCountString, CurrentPageNumber + 1, DocPageList.Count);

                    }
                    else if (1 == PdfToPrint.PageCount)
                    {
                        CurrentPageNumber = 0;

                        BmpImageSource = DocPageList[0].DocImageSource;
                        PageCountMessage = string.Format(_pageCountString, CurrentPageNumber + 1, DocPageList.Count);
                    }
                }
            }
            catch (PrintLowerLevelException ex)
            {
                // Lower-level print failures and out-of-memory errors set the failure status and
                // are rethrown to the caller. Any other exception is only logged, sets the same
                // status and lets the method return normally.
                _logger.LogException("PrintDocumentAsync Print Document PrintLowerLevelException", ex);
                StatusMessage = _printJobFailedString;
                throw;
            }
            catch (OutOfMemoryException ex)
            {
                _logger.LogException("PrintDocumentAsync Print Document OutOfMemoryException", ex);
                StatusMessage = _printJobFailedString;
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException("PrintDocumentAsync Print Document error", ex);
                StatusMessage = _printJobFailedString;
            }
            _logger.LogExit("PrintDocumentAsync");
        }

        /// <summary>
        /// Creates a PDF doc from the selected pages.
        /// </summary>
        /// <returns></returns>
        public string CreateNewDocFromPages()
        {
            // Builds a PDF that holds only the pages in PageRange and returns its path in the temp
            // folder under CurrentFileName. The held PDF must already be open, which PrintAsync
            // does for document jobs.
            string modifiedFile = Path.Combine(GetTempFolderPath(), CurrentFileName);
            int pageCount = 0;

            // Creating a new PDF document.
            var pdfDocument = new PdfKit.PdfDocument();

            // Iterate through the page range as selected by user and add 
            // them to the newly created PDF document.
            foreach (var pageNumber in PrintHelper.GetPagesFromRange(PageRange))
            {
                // Page numbers from GetPagesFromRange are treated as one-based; for example, pages
                // 2 and 3 read indexes 1 and 2 and are inserted at 0 and 1.
                var page = _lockedPdfDocument.GetPage(pageNumber - 1);

                // A null page is skipped without advancing pageCount, so the pages that are
                // inserted stay contiguous.
                if (page != null)
                {
                    pdfDocument.InsertPage(page, pageCount++);
                }
            }
            pdfDocument.Write(modifiedFile);
            return modifiedFile;
        }

        /// <summary>
        /// Create a doc from the current page.
        /// </summary>
        /// <returns>The new document from current page.</returns>
        public string CreateNewDocFromCurrentPage()
        {
            // Writes a one-page PDF holding only the page at CurrentPageNumber, to the same
            // temp-folder path that CreateNewDocFromPages uses.
            string modifiedFile = Path.Combine(GetTempFolderPath(), CurrentFileName);

            // Creating a new PDF document.
            var pdfDocument = new PdfKit.PdfDocument();

            // CurrentPageNumber is used directly as a zero-based PdfKit index, matching how
            // PrintDocumentAsync sets it.
            var page = _lockedPdfDocument.GetPage(CurrentPageNumber);
            pdfDocument.InsertPage(page, 0);
            pdfDocument.Write(modifiedFile);
            return modifiedFile;
        }
        #endregion
        #endregion
    }
}
