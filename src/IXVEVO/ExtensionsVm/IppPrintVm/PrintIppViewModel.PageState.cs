/*
 * Holds the page-level state of the IPP print view model: bindable properties that raise change
 * notifications through SetProperty, flags that show or hide dialogs, and handlers for preview
 * paging and for custom media sizes. The constructor checks four required arguments, stores its
 * dependencies, builds the option mappings from the resource instance, loads localized strings and
 * sets the dialog flags to false. Two async waits poll shared state: one until settings are
 * retrieved or media data appears, the other until some other code clears the size-limit dialog
 * flag. A custom size is checked against the minimum, maximum and roll width, then added to both
 * the media size list and the custom size list and saved.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Storage;
using System.Text;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using System.Linq;

using Newtonsoft.Json;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.CoreVm;
using Foundation;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SysUtils;
using System.Collections.Concurrent;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// Main page of IPP Printing UX
    /// </summary>
    public partial class PrintIppViewModel : BindableBase
    {
        /// <summary>
        /// Steps the preview back one page. CurrentPageNumber is zero-based, so at the first page
        /// (0) nothing changes. Otherwise the image and the counter text are refreshed from
        /// DocPageList. For example, at index 2 of 5 pages the index becomes 1 and the message is
        /// formatted with 2 and 5.
        /// </summary>
        public void HandleLeftArrowClick()
        {
            if (CurrentPageNumber > 0)
            {
                CurrentPageNumber--;
                BmpImageSource = DocPageList[CurrentPageNumber].DocImageSource;
                PageCountMessage = string.Format(_pageCountString, (CurrentPageNumber + 1), DocPageList.Count);
            }
        }
        /// <summary>
        /// Steps the preview forward one page, stopping at the last index (Count - 1). With 5
        /// pages, a click at index 4 does nothing. An empty DocPageList gives an upper bound of -1,
        /// so no click ever moves the page.
        /// </summary>
        public void HandleRightArrowClick()
        {
            if (CurrentPageNumber < DocPageList.Count - 1)
            {
                CurrentPageNumber++;
                BmpImageSource = DocPageList[CurrentPageNumber].DocImageSource;
                PageCountMessage = string.Format(_pageCountString, (CurrentPageNumber + 1), DocPageList.Count);
            }
        }
        /// <summary>
        /// Returns a folder for temporary files and caches it in _tempfolder, so the folder is
        /// looked up and created only on the first call or while the cached value is null or empty.
        /// </summary>
        public string GetTempFolderPath()
        {
            if (string.IsNullOrEmpty(_tempfolder))
            {
                var manager = NSFileManager.DefaultManager;
                // The NSError out value is discarded, so a failed lookup is not reported here.
                var _usertempfolder = manager.GetUrl(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User, null, true, out NSError _);
                // The bundle identifier is appended to the user's Application Support location,
                // and a trailing slash is added so callers can append a file name directly.
                _tempfolder = Path.Combine(_usertempfolder.RelativePath, NSBundle.MainBundle.BundleIdentifier) + "/";
                // Passing true creates any missing parent folders, and the call is repeated
                // harmlessly only when the cache is empty.
                manager.CreateDirectory(_tempfolder, true, null);
            }
            return _tempfolder;
        }

        public int JobImpressions { get; set; }

        public IXVEVO.ExtensionsVm.Conventions.CustomPrintArgs CustomPrintArguments {
            get;
            set;
        }

        public Action<bool> PrintCallback { get; set; }
        public bool PrintSucceeded { get; set; }
        /// <summary>
        /// Each option collection is created together with the object and starts empty, so code
        /// that reads them gets an empty list rather than null until they are filled.
        /// </summary>
        private ObservableCollection<IIppMediaSize> _mediaSizeCollection = new ObservableCollection<IIppMediaSize>();
        private ObservableCollection<IIppPhotoSize> _photoSizeCollection = new ObservableCollection<IIppPhotoSize>();
        private ObservableCollection<IIppFitPage> _fitPageCollection = new ObservableCollection<IIppFitPage>();
        private ObservableCollection<IIppMediaSource> _mediaSourceCollection = new ObservableCollection<IIppMediaSource>();
        private ObservableCollection<IIppMediaType> _mediaTypeCollection = new ObservableCollection<IIppMediaType>();
        private ObservableCollection<IIppPrintQuality> _pqCollection = new ObservableCollection<IIppPrintQuality>();
        private ObservableCollection<IIppColorMode> _colorModeCollection = new ObservableCollection<IIppColorMode>();
        private ObservableCollection<IIppOrientation> _orientationCollection = new ObservableCollection<IIppOrientation>();
        private ObservableCollection<IIppBorderLessMode> _borderLessModeCollection = new ObservableCollection<IIppBorderLessMode>();
        private ObservableCollection<IIppPrivatePickupMode> _privatePickupModeCollection = new ObservableCollection<IIppPrivatePickupMode>();
        private ObservableCollection<IIppDuplexPrinting> _duplexPrintingCollection = new ObservableCollection<IIppDuplexPrinting>();
        private ObservableCollection<IIppRangePrinting> _rangePrintingCollection = new ObservableCollection<IIppRangePrinting>();
        private ObservableCollection<DocumentPage> _docPageList = new ObservableCollection<DocumentPage>();
        /// <summary>
        /// Starts as true, so the page assumes documents are available until something sets it
        /// otherwise.
        /// </summary>
        private bool _docsAvailable = true;
        private ObservableCollection<IIppMediaSize> DefaultMediaSizeCollection = new ObservableCollection<IIppMediaSize>();



        /// <summary>
        /// Builds the view model. The checks below throw ArgumentNullException for deviceManager,
        /// resourceInstance, appSettings and versionString. The remaining dependencies are stored
        /// without checks, so null can reach later calls through them.
        /// </summary>
        public PrintIppViewModel(
            IDeviceManager deviceManager,
            IDeviceVm deviceVm,
            HPResourceInstance.Abstractions.IResourceInstance resourceInstance,
            IConnectionHelper connectionHelper,
            IAppSettings appSettings,
            string versionString,
            IHPFileSystem fileSystem,
            IDeviceStatus deviceStatus,
            IShellTitleBar shellTitleBar,
            IDeveloperSettings devSettings,
            IHttpProvider httpProvider,
            IHPSystemUtilities hpSystemUtilities,
            ILogHelper logger,
            PrintingJobType localJobType)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            if (resourceInstance == null)
            {
                throw new ArgumentNullException(nameof(resourceInstance));
            }
            // The resource instance is stored before the mappings below are built, because each
            // mapping and each localized string is created from _resourceInstance.
            this._resourceInstance = resourceInstance;
            this._deviceManager = deviceManager;
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            this._appSettings = appSettings;

            // An empty version string is rejected the same way as null, even though the exception
            // type names only the null case.
            if (string.IsNullOrEmpty(versionString))
            {
                throw new ArgumentNullException(nameof(versionString));
            }
            this._shellTitleBar = shellTitleBar;
            this._logger = logger;
            this._localJobType = localJobType;
            this._deviceStatus = deviceStatus;
            this._fileSystem = fileSystem;
            this._devSettings = devSettings;
            this._httpProvider = httpProvider;
            this._hpSystemUtilities = hpSystemUtilities;
                
            // The helper receives this view model along with the shared dependencies, so the
            // helper and the view model work on the same instance.
            this.RemotePrintHelper = new RemotePrintHelper(this, deviceManager, deviceVm, resourceInstance, connectionHelper, appSettings, versionString, fileSystem, deviceStatus, _logger);
            _supportedMediaSizes = new SupportedMediaSizes(_resourceInstance);
            _supportedPhotoSizes = new SupportedPhotoSizes(_resourceInstance);
            _supportedMediaTypes = new SupportedMediaTypes(_resourceInstance);
            _supportedMediaSources = new SupportedMediaSources(_resourceInstance);
            _printQualityMapping = new PrintQualityMapping(_resourceInstance);
            _colorModeMapping = new ColorModeMapping(_resourceInstance);
            _borderLessModeMapping = new BorderLessModeMapping(_resourceInstance);
            _privatePickupMapping = new PrivatePickupModeMapping(_resourceInstance);
            _duplexPrintingMapping = new DuplexPrintingMapping(_resourceInstance);
            _rangePrintingMapping = new RangePrintingMapping(_resourceInstance);
            _fitPageMapping = new FitPageMapping(_resourceInstance);
            _orientationMapping = new OrientationMapping(_resourceInstance);
            // LastSavedSettings and LastSelectedSettings are two separate instances built from the
            // same arguments, so changing one does not change the other.
            LastSavedSettings = new LastSelectedSettings(appSettings, versionString, logger);
            LastSelectedSettings = new LastSelectedSettings(appSettings, versionString, logger);



            JobInfo = null;
            CustomSizeCollection = new List<IIppMediaSize>();

            CustomSizeWidthPlaceholderText = _resourceInstance.GetString("IppPrint_CustomSizeWidth");
            CustomSizeHeightPlaceholderText = _resourceInstance.GetString("IppPrint_CustomSizeHeight");
            CustomSizeLink = _resourceInstance.GetString("IppPrint_CustomSizeLink");

            _printerBusyString = _resourceInstance.GetString("PrinterBusyBody");
            _printerButtonString = _resourceInstance.GetString("IppPrint_PrintButtonShort");

            // The paging handlers format this string with the one-based current page and the page
            // count.
            _pageCountString = _resourceInstance.GetString("IppStatus_PageCount");
            PrintTimeoutMessage = _resourceInstance.GetString("IppPrint_PrintTimeout");
            PrintOptimizeTitle = _resourceInstance.GetString("IppPrint_Optimize_Title");
            PrintOptimizeMessage = _resourceInstance.GetString("IppPrint_Optimize_Message");


            PwdNotSupportedTitle = _resourceInstance.GetString("PwdPdfNotSupportedTitle/Text");
            PwdNotSupportedMessage = _resourceInstance.GetString("PwdPdfNotSupportedMessage/Text");
            FormatErrorStringTitle = _resourceInstance.GetString("IppPrint_FormatError/Text");
            PrintStatusSubtileText = "";

            // Both roll dictionaries start empty, keyed by string with int widths.
            RollWidthDictionary = new Dictionary<string, int>();
            RollPrintableWidthDictionary = new Dictionary<string, int>();

            RangeMessageColor = "Gray";
            PrintButtonText = _printerButtonString;
            DeleteList = new HashSet<string>();
            StatusMessage = "";
            ShowPasswordNotSupportedPrompt = false;
            ShowErrorPrompt = false;
            ShowPrintTimeOut = false;
            ShowPrintingFailed = false;
            ShowPrintingFinishedOk = false;
            ShowRemotePrintSizeLimit = false;
            ShowPageRangeError = false;
            BorderlessOptionAvailable = false;



            // Runs after every field above has been assigned and before the print-result flags are
            // reset.
            CheckNSetPrivatePickup();

            PrintSucceeded = false;
            CleanedUp = false;
        }

        /// <summary>
        /// Waits by polling every 10 ms. It returns only when _settingsRetrieved becomes true or
        /// MediaColReady holds at least one item, and there is no timeout.
        /// </summary>
        public async Task WaitForMediaColReady()
        {
            _logger.LogEnter(nameof(WaitForMediaColReady));
            while (!_settingsRetrieved)
            {
                // If MediaColReady is null, the lifted comparison null > 0 is false, so a null
                // collection keeps the loop waiting for _settingsRetrieved.
                if (MediaColReady?.Count() > 0)
                {
                    break;
                }

                await Task.Delay(10);
            }

            // The log entry is written only when settings were retrieved and MediaColReady exists
            // but is empty. A null collection compares false with 0, so it is not logged.
            if (_settingsRetrieved)
            {
                if (MediaColReady?.Count() == 0)
                {
                    _logger.LogInfo(LogLevel.Info, "Media col value is not retrieved");
                }
            }

            _logger.LogExit(nameof(WaitForMediaColReady));
        }

        /// <summary>
        /// Switches the status UI to the failed state. It clears the in-progress and success flags
        /// and ends the data wait.
        /// </summary>
        public void ShowPrintJobFailedDlg()
        {
            PrintStatusText = _printJobFailedString;
            ShowPrintingInProgress = false;
            ShowPrintingFinishedOk = false;
            // The failed dialog is held back while an error prompt is already visible, so the two
            // dialogs are not shown at the same time.
            if (!ShowErrorPrompt)
            {
                ShowPrintingFailed = true;
            }

            WaitingForData = false;
        }

        public ILogHelper Logger { get; set; }

        private IIppJobInfo JobInfo { get; set; }

        public IPrintSettings PrintSettings { get; set; }

        private RemotePrintHelper _remotePrintHelper;
        public RemotePrintHelper RemotePrintHelper { get { return _remotePrintHelper; } set { SetProperty(ref _remotePrintHelper, value); } }

        private bool _waitingForData;
        public bool WaitingForData
        {
            get { return _waitingForData; }

            set { SetProperty(ref _waitingForData, value);OnPropertyChanged(nameof(WaitingForData));}
        }



        public bool IsPrintEnabled { get { return _isPrintEnabled; } set { SetProperty(ref _isPrintEnabled, value); } }
        public bool IsPrivatePickup { get { return _isPrivatePickup; } set { SetProperty(ref _isPrivatePickup, value); } }

        private LastSelectedSettings _lastSelectedSettings;
        public LastSelectedSettings LastSelectedSettings
        {
            get { return _lastSelectedSettings; }
            set { SetProperty(ref _lastSelectedSettings, value); }
        }

        private ObservableCollection<IPrintImageItem> _selectedImages = new ObservableCollection<IPrintImageItem>();
        public ObservableCollection<IPrintImageItem> SelectedImages
        {
            get { return _selectedImages; }
            set { SetProperty(ref _selectedImages, value); OnPropertyChanged(nameof(SelectedImages)); }
        }
        public ObservableCollection<DocumentPage> DocPageList
        {
            get { return _docPageList; }
            set { SetProperty(ref _docPageList, value); }
        }

        /// <summary>
        /// Accepts a file whose size in megabytes is at most 80. A size of exactly 80 passes, and
        /// 80.1 fails.
        /// </summary>
        public async Task<bool> ValidateSelectedFileSize(IHPFile file)
        {
            var len = await GetFileSizeInMBytes(file);
            if (len > 80)
            {
                return false;
            }
            return true;
        }

        public ObservableCollection<IPrintPdfItem> SelectedPdfImages
        {
            get { return _selectedPdfImages; }
            set { SetProperty(ref _selectedPdfImages, value); OnPropertyChanged(nameof(_selectedPdfImages)); }
        }

        /// <summary>
        /// Shows the size-limit dialog and then polls every 100 ms until some other code sets
        /// ShowRemotePrintSizeLimit back to false. The message text is reloaded on every call.
        /// </summary>
        public async Task<bool> WaitForRemotePrintSizeLimitMessageDismiss()
        {
            RemotePrintSizeLimitMessage = _resourceInstance.GetString("IppPrint_FileSizeLimitation/Text");
            ShowRemotePrintSizeLimit = true;
            while (ShowRemotePrintSizeLimit)
            {
                await Task.Delay(100);
            }

            // The result is CleanedUp as it stands when the dialog is dismissed, so a caller can
            // tell whether cleanup happened while it was waiting.
            return CleanedUp;
        }

        public bool DocsAvailable
        {
            get { return _docsAvailable; }
            set { SetProperty(ref _docsAvailable, value); }
        }

        private PrintIppItem _ippItem;
        /// <summary>
        /// Replacing the item also raises change notifications for MediaSize, StatusMessage and
        /// BmpImageSource, so bindings that depend on the item refresh together.
        /// </summary>
        public PrintIppItem ItemToPrint
        {
            get { return this._ippItem; }
            set { SetProperty(ref _ippItem, value); OnPropertyChanged("MediaSize"); OnPropertyChanged("StatusMessage"); OnPropertyChanged("BmpImageSource"); }
       }

        private PrintPdfItem _pdfItem;
        public PrintPdfItem PdfToPrint
        {
            get { return this._pdfItem; }
            set { SetProperty(ref _pdfItem, value); }
        }

        //Limitataion Messages

        private bool _showPrintingLimitation;
        public bool ShowPrintingLimitation
        {
            get { return _showPrintingLimitation; }
            set { SetProperty(ref _showPrintingLimitation, value); }
        }


        private string _currentFileName;

        public Stream PreviewImage { get; set; }

        private string _originalPrintFilePath;
        public string OriginalPrintFilePath
        {
            get { return _originalPrintFilePath; }
            set { SetProperty(ref _originalPrintFilePath, value); }
        }

        public string LocalPrintFilePath { get; set; }

        private string _pageRange;
        public string PageRange
        {
            get { return _pageRange; }
            set { SetProperty(ref _pageRange, value); }
        }

        public bool PageRangeError { get; set; }

        private bool _showPageRangeError;
        public bool ShowPageRangeError
        {
            get { return _showPageRangeError; }
            set { SetProperty(ref _showPageRangeError, value); }
        }

        private bool _showWarning;
        /// <summary>
        /// Raising WarnString here lets a binding refresh the warning text whenever the flag
        /// changes, because WarnString is a plain property that does not notify on its own.
        /// </summary>
        public bool ShowWarning
        {
            get { return _showWarning; }
            set { SetProperty(ref _showWarning, value); OnPropertyChanged(nameof(WarnString)); }
        }

        private bool _noPreviewAvailable;
        public bool NoPreviewAvailable
        {
            get { return _noPreviewAvailable; }
            set { SetProperty(ref _noPreviewAvailable, value); }
        }

        private string _printButtonText;
        public string PrintButtonText
        {
            get { return this._printButtonText; }
            set { SetProperty(ref _printButtonText, value); OnPropertyChanged(nameof(PrintButtonText)); }
        }

        private string _printStatusText;
        public string PrintStatusText
        {
            get { return _printStatusText; }
            set { SetProperty(ref _printStatusText, value); }
        }

        private string _printStatusSubtileText;
        public string PrintStatusSubtileText
        {
            get { return _printStatusSubtileText; }
            set { SetProperty(ref _printStatusSubtileText, value); }
        }

        public String CurrentFileName
        {
            get
            {
                return _currentFileName;
            }
            set
            {
                this.SetProperty(ref _currentFileName, value);
            }
        }

        public bool Initialized { get; set; }
        public string WarnString { get; set; }



        //Password protected file handling

        private string _pwdNotSupportedTitle;
        public String PwdNotSupportedTitle
        {
            get { return _pwdNotSupportedTitle; }
            set { SetProperty(ref _pwdNotSupportedTitle, value); }
        }

        private string _pwdNotSupportedMessage;
        public String PwdNotSupportedMessage
        {
            get { return _pwdNotSupportedMessage; }
            set { SetProperty(ref _pwdNotSupportedMessage, value); }
        }

        private string _printTimeoutMessage;
        public String PrintTimeoutMessage
        {
            get { return _printTimeoutMessage; }
            set { SetProperty(ref _printTimeoutMessage, value); }
        }

        private string _printOptimizeTitle;
        public String PrintOptimizeTitle
        {
            get { return _printOptimizeTitle; }
            set { SetProperty(ref _printOptimizeTitle, value); }
        }

        private string _printOptimizeMessage;
        public String PrintOptimizeMessage
        {
            get { return _printOptimizeMessage; }
            set { SetProperty(ref _printOptimizeMessage, value); }
        }


        private bool _printTimeOut;
        public bool ShowPrintTimeOut
        {
            get { return _printTimeOut; }
            set { SetProperty(ref _printTimeOut, value); }
        }

        private bool _showOptimizeMessage;
        public bool ShowOptimizeMessage
        {
            get { return _showOptimizeMessage; }
            set { SetProperty(ref _showOptimizeMessage, value); }
        }

        private bool _optimizationProgressInBackground;
        public bool OptimizationProgressInBackground
        {
            get { return _optimizationProgressInBackground; }
            set { SetProperty(ref _optimizationProgressInBackground, value); }
        }

        private bool _printingFinishedOk;
        public bool ShowPrintingFinishedOk
        {
            get { return _printingFinishedOk; }
            set { SetProperty(ref _printingFinishedOk, value); }
        }

        private bool _printingInProgress;
        public bool ShowPrintingInProgress
        {
            get { return _printingInProgress; }
            set { SetProperty(ref _printingInProgress, value); }
        }

        /// <summary>
        /// Task.Delay(0) returns an already-completed task, so the grid flag is set synchronously
        /// during the call.
        /// </summary>
        public async Task AddCustomSizeLinkHandler()
        {
            await Task.Delay(0);
            ShowAddCustomSizeGrid = true;
        }

        /// <summary>
        /// Validates the typed width and shows or hides the width mismatch message. The text is
        /// returned unchanged.
        /// </summary>
        public async Task<string> CustomSizeWidthChangeHandler(string text)
        {
            await Task.Delay(0);

            if (ValidateCustomWidth(text) == false)
            {
                // The roll width is divided by 254 and rounded to two places. For example, 6096
                // gives 24.00.
                var roll_width_local = (double)Math.Round(RollWidth / 2.54 / 100, 2);
                // The upper bound shown is the smaller of the roll limit and the maximum custom
                // width. With a roll limit of 24 and a maximum of 44, {Y} becomes 24.
                var roll_width = Math.Min(roll_width_local, (double)CustomMediaMaxSize.Width);
                var errorMessage = _resourceInstance.GetString("Ipp_CustomSizeWidthMismatch");
                errorMessage = errorMessage.Replace(@"{X}", CustomMediaMinSize.Width.ToString());
                errorMessage = errorMessage.Replace(@"{Y}", Math.Round(roll_width, 2).ToString());

                CustomWidthMismatchMessage = errorMessage;
                ShowCustomWidthMismatch = true;
            }
            else
            {
                ShowCustomWidthMismatch = false;
            }
            return text;
        }
        /// <summary>
        /// A width is valid only if it parses, lies within CustomMediaMinSize.Width and
        /// CustomMediaMaxSize.Width inclusive, and does not exceed RollWidth / 254 rounded to two
        /// places. Any exception yields false.
        /// </summary>
        private bool ValidateCustomWidth(string text)
        {
            try
            {
                float width = 0;

                // Single.TryParse without a culture argument uses the current culture, so the
                // decimal separator follows the device locale.
                if (Single.TryParse(text, out width))
                {
                    if ((width >= CustomMediaMinSize.Width) && (width <= CustomMediaMaxSize.Width))
                    {
                        // When RollWidth is 0 the limit is 0, so any width greater than 0 is
                        // rejected here.
                        if (width > ((float)Math.Round(RollWidth / 2.54 / 100, 2)))
                        {
                            return false;
                        }
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Adds a custom media size only when both the stored height and width text pass
        /// validation. When validation fails, nothing changes and the grid stays open.
        /// </summary>
        public async Task CustomSizeAddHandler()
        {
            if (ValidateCustomHeight(CustomSizeHeight) && ValidateCustomWidth(CustomSizeWidth))
            {
                float width = 0;
                float height = 0;

                // Both strings have already passed validation, so these parses succeed and the
                // return values are not checked.
                Single.TryParse(CustomSizeWidth, out width);
                Single.TryParse(CustomSizeHeight, out height);

                // The values in the entered unit are scaled by 1000 for RectSizeF. For example,
                // 8.5 by 11 becomes 8500 by 11000.
                float roundedWidth = width * 1000.0f;
                float roundedHeight = height * 1000.0f;

                // The identifier uses invariant formatting and two-decimal rounding. For example,
                // 8.5 by 11 becomes oe_custom_8.5x11in, so it does not depend on the locale's
                // decimal separator.
                var newIdentifier = FormattableString.Invariant($"oe_custom_{Math.Round(width, 2, MidpointRounding.AwayFromZero)}x{Math.Round(height, 2, MidpointRounding.AwayFromZero)}in");
                try
                {
                    // First throws when no entry has this identifier, so the catch block below
                    // runs only for a new size. When the identifier already exists, nothing is
                    // added and the grid stays open.
                    var itemToBeRemoved = MediaSizeCollection.First(item => item.IppIdentifier == newIdentifier);
                }
                catch
                {
                    var newMediaSize = new IppMediaSize()
                    {
                        IppIdentifier = newIdentifier,
                        LocalizedName = _resourceInstance.GetString("IppMediaSize_Custom") + " (" + newIdentifier + ")",
                        MediaSize = new RectSizeF(roundedWidth, roundedHeight)
                    };
                    MediaSizeCollection.Add(newMediaSize);
                    CustomSizeCollection.Add(newMediaSize);
                    // Selects the entry that was just added, which is the last item in
                    // MediaSizeCollection, and then writes the custom size list to file.
                    MediaSize = MediaSizeCollection[MediaSizeCollection.IndexOf(newMediaSize)];
                    await SaveCustomSizeFile();
                    ShowAddCustomSizeGrid = false;
                }
            }

        }

        /// <summary>
        /// Validates the typed height and shows or hides the height mismatch message, with {X} and
        /// {Y} set to the minimum and maximum custom heights. The text is returned unchanged.
        /// </summary>
        public async Task<string> CustomSizeHeightChangeHandler(string text)
        {
            await Task.Delay(0);

            if (ValidateCustomHeight(text) == false)
            {
                var errorMessage = _resourceInstance.GetString("Ipp_CustomSizeHeightMismatch");
                errorMessage = errorMessage.Replace(@"{X}", CustomMediaMinSize.Height.ToString());
                errorMessage = errorMessage.Replace(@"{Y}", CustomMediaMaxSize.Height.ToString());

                CustomHeightMismatchMessage = errorMessage;
                ShowCustomHeightMismatch = true;
            }
            else
            {
                ShowCustomHeightMismatch = false;
            }
            return text;
        }
        /// <summary>
        /// A height is valid only if it parses in the current culture and lies within
        /// CustomMediaMinSize.Height and CustomMediaMaxSize.Height inclusive. Unlike width, no roll
        /// limit applies. Any exception yields false.
        /// </summary>
        private bool ValidateCustomHeight(string text)
        {
            try
            {
                float height = 0;

                if (Single.TryParse(text, out height))
                {
                    if ((height >= CustomMediaMinSize.Height) && (height <= CustomMediaMaxSize.Height))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }

        private bool _printingFailed;
        public bool ShowPrintingFailed
        {
            get { return this._printingFailed; }
            set { SetProperty(ref _printingFailed, value); }
        }

        // Remote Print Size less than 80 MB Chek

        private bool _remotePrintSizeLimit;
        public bool ShowRemotePrintSizeLimit
        {
            get { return this._remotePrintSizeLimit; }
            set { SetProperty(ref _remotePrintSizeLimit, value); }
        }

        private string _remotePrintSizeLimitMessage;
        public String RemotePrintSizeLimitMessage
        {
            get { return this._remotePrintSizeLimitMessage; }
            set { SetProperty(ref _remotePrintSizeLimitMessage, value); }
        }

        private int _rollWidth;

        /// <summary>
        /// Custom width validation and its error message divide this value by 254 to get the upper
        /// width limit.
        /// </summary>
        public int RollWidth
        {
            get { return this._rollWidth; }
            set { SetProperty(ref _rollWidth, value); }
        }
        private int _rollPrintableWidth;

        public int RollPrintableWidth
        {
            get { return this._rollPrintableWidth; }
            set { SetProperty(ref _rollPrintableWidth, value); }
        }

        /// <summary>
        /// Hides the add-custom-size grid without changing any collection. Task.Delay(0) is already
        /// complete, so the method finishes synchronously.
        /// </summary>
        public async Task AddCustomSizeCancelHandler()
        {
            await Task.Delay(0);
            ShowAddCustomSizeGrid = false;
        }

        private bool _showPasswordError;
        public bool ShowPasswordError
        {
            get { return this._showPasswordError; }
            set { SetProperty(ref _showPasswordError, value); }
        }

        /// <summary>
        /// Deletes the selected media size only when its identifier contains "custom" and does not
        /// contain "auto". Other sizes are left in place.
        /// </summary>
        public async Task DeleteCustomSizeHandler()
        {
            if (MediaSize.IppIdentifier.Contains("custom") && !MediaSize.IppIdentifier.Contains("auto"))
            {
                var identifier = MediaSize.IppIdentifier;
                // The index is captured before removal so that the entry just before the deleted
                // one can be selected afterwards.
                var selectedMediaSize = MediaSizeCollection.IndexOf(MediaSize);
                MediaSizeCollection.Remove(MediaSize);
                // The matching entry is removed from CustomSizeCollection by identifier, because
                // that list can hold a different instance than MediaSizeCollection.
                var item = CustomSizeCollection.Find((item) => { return item.IppIdentifier == identifier; });
                if (item != null)
                {
                    CustomSizeCollection.Remove(item);
                }

                // After a removal at index 5, index 4 still refers to the item that came just
                // before it, and that item becomes the selection before the list is saved.
                MediaSize = MediaSizeCollection[selectedMediaSize - 1];
                await SaveCustomSizeFile();
            }
        }


        /// <summary>
        /// Gets a value indicating whether this <see cref="T:IXVEVO.ExtensionsVm.IppPrintVm.PrintIppViewModel"/> 
        /// is cleaned up. Remote Printing status might query the memory access after cleanup and might result in crash.
        /// </summary>
        public bool CleanedUp { get; set; }

        private bool _showPasswordNotSupported;
        public bool ShowPasswordNotSupportedPrompt
        {
            get { return this._showPasswordNotSupported; }
            set { SetProperty(ref _showPasswordNotSupported, value); }
        }

        private bool _showErrorPrompt;
        public bool ShowErrorPrompt
        {
            get { return this._showErrorPrompt; }
            set { SetProperty(ref _showErrorPrompt, value); }
        }

        private bool _passwordBoxEnabled;
        public bool PasswordBoxEnabled
        {
            get { return this._passwordBoxEnabled; }
            set { SetProperty(ref _passwordBoxEnabled, value); }
        }

        private string _inputString;
        public String InputString
        {
            get { return _inputString; }
            set { SetProperty(ref _inputString, value); }
        }

        /// <summary>
        /// Returns the same localized string that the constructor assigns as the initial
        /// PrintButtonText, even after PrintButtonText has been changed.
        /// </summary>
        public string PrintButtonName
        {
            get { return _printerButtonString; }
        }

        private string _statusMessage;
        public String StatusMessage
        {
            get { return this._statusMessage; }
            set { SetProperty(ref _statusMessage, value); }
        }

        #region FormatErrorHandling
        private string _formatErrorString;
        public String FormatErrorString
        {
            get { return _formatErrorString; }
            set { SetProperty(ref _formatErrorString, value); }
        }

        private string _formatErrorStringTitle;
        public String FormatErrorStringTitle
        {
            get { return _formatErrorStringTitle; }
            set { SetProperty(ref _formatErrorStringTitle, value); }
        }

        public bool ShowPasswordPrompt { get; }

        #endregion
    }
}
