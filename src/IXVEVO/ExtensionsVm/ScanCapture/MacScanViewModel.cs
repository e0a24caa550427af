/*
 * Runs USB scanning on macOS through ImageCaptureCore for the one device passed to the
 * constructor. Init starts a device browser, picks the reported scanner whose Uuid or name matches
 * that device, and attaches a delegate whose event handlers fill the settings view model with
 * capabilities and receive the scanned files. InitializeScanner then waits for that selection,
 * creates the scan cache folder and opens a session. StartScan and StartPreviewScan configure the
 * selected functional unit and poll the Scanning flag until a completion handler clears it. Pages
 * go to the shared image manager, or to PreviewScan while _inPreview is set, and
 * ProcessScanComplete navigates on once the manager reports a new image. CloseSession stops the
 * browser, deletes the cache and closes the session.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Foundation;
using ObjCRuntime;
using MobileCoreServices;
using AppKit;
using ImageCaptureCore;
using CoreGraphics;
using ImageIO;

using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.ScanCapture.ViewModels;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.AppTracking.Abstractions;
using Chimera.Scan;
using Chimera.Scan.DataModel;
using Chimera.Discovery.DataModel;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Discovery;
using DiscoveredDevice = Chimera.Discovery.DataModel.DiscoveredDevice;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.ScanCapture
{

    /// <summary>
    /// Every bindable property below stores through SetProperty from BindableBase, so the UI is
    /// notified each time a value changes.
    /// </summary>
    public class MacScanViewModel : BindableBase, IScanViewModel
    {
        private enum ScanResolutions
        {
            [Display("75dpiStr")]
            Dpi75 = 75,
            [Display("100dpiStr")]
            Dpi100 = 100,
            [Display("150dpiStr")]
            Dpi150 = 150,
            [Display("200dpiStr")]
            Dpi200 = 200,
            [Display("300dpiStr")]
            Dpi300 = 300
        }

        /// <summary>
        /// Every scanner the browser reports while _device is set is appended here, including
        /// scanners that do not match the device, and is taken out again by the removal handler.
        /// </summary>
        List<ICScannerDevice> _scannerList = new List<ICScannerDevice>();
        List<NSUrl> _scannedUrls = new List<NSUrl>();
        /// <summary>
        /// Passed straight to MacDeviceBrowser in Init; the constructor defaults it to true.
        /// </summary>
        private bool _usbOnly;
        /// <summary>
        /// Handshake flag between GetSelectedFunctionalUnit, which sets it and polls, and the
        /// DidSelectFunctionUnitEvent handler, which clears it once the scanner reports a new
        /// functional unit.
        /// </summary>
        private bool _waitingForNewFu = false;
        private MacDeviceBrowser _deviceBrowser;
        private ICScannerDevice _selectedScanner;
        /// <summary>
        /// Built once, the first time InitializeScanner gets past its discovery wait; it becomes
        /// the scanner's DownloadsDirectory, the folder for the preview file and the folder
        /// CleanUpScanCache deletes.
        /// </summary>
        private NSUrl _destinationUrl;
        /// <summary>
        /// A count of polling rounds, not seconds: with 1500 ms delays 15 rounds is about 22.5 s,
        /// and with 2000 ms delays about 30 s.
        /// </summary>
        private const int _timeout = 15;
        /// <summary>
        /// Obtained from ImageObjectsLocator in the constructor; scanned pages are added to it and
        /// ProcessScanComplete waits on its NewImageAvailable flag.
        /// </summary>
        private ImageObjectManager _imageObjectManager;
        #region IScanViewModel interface implementation

        DeviceDataContract _device;
        private readonly ILogHelper _logger;
        private readonly IBackgroundTaskHelper _bgTaskHelper;
        private readonly IHPFileSystem _fileSystem;
        private readonly IConnectionHelper _connectionHelper;
        /// <summary>
        /// Backing field for Scanning; the scan loops in StartScan and StartPreviewScan spin until
        /// the completion handlers set it back to false.
        /// </summary>
        private bool _inScanCommand;
        private CapturedImage _currentItem;
        private readonly IResourceInstance _resourceInstance;
        private IShellTitleBar _shellTitleBar;
        /// <summary>
        /// True only for the span of StartPreviewScan; while it is set, DidScanEvent stores the
        /// image in PreviewScan instead of the image manager, and ScanCompleteEvent skips tracking
        /// and navigation.
        /// </summary>
        private bool _inPreview;
        private readonly IAppSettings _appSettings;
        private readonly string _appSettingsXml;
        private readonly string _versionString;
        /// <summary>
        /// Null means no forced type; it is only read and written through ForcedDeviceType.
        /// </summary>
        private DiscoveredDevice.DeviceType? _forcedDeviceType = null;
        private CapturedImage _previewScan = null;
        private ScanStatus _status;
        private string _scanStatusTitleString;
        private string _scanStatusBodyString;
        private string _scanStatusLinkString;
        private string _scanPageString;
        private bool _scanErrorEncountered;
        private bool _adfEmptyWarning = false;
        private bool _showStatusAcknowledge;
        private bool _canEditScan;

        public List<string> DeviceTypeCollection { get; }
        /// <summary>
        /// Exposes the forced type as an enum name so it can be bound to DeviceTypeCollection,
        /// where a single space stands for "none".
        /// </summary>
        public string ForcedDeviceType
        {
            get
            {
                if (!_forcedDeviceType.HasValue)
                {
                    // The single space matches the last entry the constructor adds to
                    // DeviceTypeCollection, so the blank choice stays selected when nothing is
                    // forced.
                    return " ";
                }
                return Enum.GetName(typeof(DiscoveredDevice.DeviceType), _forcedDeviceType);

            }
            set
            {

                try
                {
                    // Enum.Parse throws for null, for whitespace such as the blank " " entry, and
                    // for unknown names; each of these lands in the catch and clears the forced
                    // type.
                    _forcedDeviceType = (DiscoveredDevice.DeviceType)Enum.Parse(typeof(DiscoveredDevice.DeviceType), value);
                }
                catch (Exception)
                {
                    _forcedDeviceType = null;
                }
            }
        }
        /// <summary>
        /// Reset to 0 when a scan or preview starts and increased once per page in DidScanEvent and
        /// once per overview image; completion, tracking and the success message all read it.
        /// </summary>
        public int ScanCount { get; set; } = 0;

        /// <summary>
        /// Set by InitializeFunctionalUnit to the resolution actually applied to the functional
        /// unit, then stamped on every CapturedImage built in DidScanEvent.
        /// </summary>
        public int ScanResolution { get; set; } = 0;

        public CapturedImage CurrentItem
        {
            get
            {
                return _currentItem;
            }
            set
            {
                SetProperty(ref _currentItem, value);
            }
        }

        public ImageObjectManager ImageManager
        {
            get
            {
                return _imageObjectManager;
            }
            private set
            {
                SetProperty(ref _imageObjectManager, value);
            }
        }
        public CapturedImage PreviewScan
        {
            get
            {
                return _previewScan;
            }
            set
            {
                SetProperty(ref _previewScan, value);
            }
        }
        public ScanStatus Status
        {
            get
            {
                return _status;
            }
            private set
            {
                SetProperty(ref _status, value);
            }
        }
        public string ScanStatusTitleString
        {
            get
            {
                return _scanStatusTitleString;
            }
            set
            {
                SetProperty(ref _scanStatusTitleString, value);
            }
        }
        public string ScanStatusBodyString
        {
            get
            {
                return _scanStatusBodyString;
            }
            set
            {
                SetProperty(ref _scanStatusBodyString, value);
            }
        }
        public string ScanStatusLinkString
        {
            get
            {
                return _scanStatusLinkString;
            }
            set
            {
                SetProperty(ref _scanStatusLinkString, value);
            }
        }
        public string ScanPageString
        {
            get
            {
                return _scanPageString;
            }
            set
            {
                SetProperty(ref _scanPageString, value);
            }
        }
        public bool ScanErrorEncountered
        {
            get
            {
                return _scanErrorEncountered;
            }
            set
            {
                SetProperty(ref _scanErrorEncountered, value);
            }
        }
        public bool AdfEmptyWarning
        {
            get
            {
                return _adfEmptyWarning;
            }
            set
            {
                SetProperty(ref _adfEmptyWarning, value);
            }
        }
        public bool Scanning
        {
            get
            {
                return _inScanCommand;
            }
            private set
            {
                // CanEditScan is recomputed only when SetProperty returns true, so it changes on
                // real transitions; editing is allowed once scanning has stopped and the image
                // manager holds at least one image.
                if (SetProperty(ref _inScanCommand, value))
                {
                    CanEditScan = !_inScanCommand && _imageObjectManager.Count > 0;
                }
            }
        }
        public DeviceAuthenticationVm AuthenticationViewModel
        {
            get
            {
                return DeviceAuthentication;
            }
        }
        public bool ShowStatusAcknowledge
        {
            get
            {
                return _showStatusAcknowledge;
            }
            set
            {
                SetProperty(ref _showStatusAcknowledge, value);
            }
        }
        public bool CanEditScan
        {
            get
            {
                return _canEditScan;
            }
            set
            {
                SetProperty(ref _canEditScan, value);
            }
        }
        public ScanSettingViewModel SettingsViewModel { get; set; }

        public ChooseSourceViewModel SourceViewModel { get; set; }

        // Specify if the Source is Flatbed
        public bool IsFlatBed { get; set; } = false;
        /// <summary>
        /// Suffixes appended to "ScanStatus-&lt;status&gt;" to form resource keys; for example
        /// Status ServerBusy with BODY gives "ScanStatus-ServerBusy-BodyText".
        /// </summary>
        private const string TITLE = "-TitleText";
        private const string BODY = "-BodyText";
        private const string LINK = "-LinkText";

        /// <summary>
        /// Only bgTaskHelper and fileSystem are checked for null; every other dependency is stored
        /// as given, and a null device makes Init skip discovery and makes both scan methods return
        /// false at once.
        /// </summary>
        public MacScanViewModel(DeviceDataContract device, IBackgroundTaskHelper bgTaskHelper, IHPFileSystem fileSystem,
                                IConnectionHelper connectionHelper, IXVEVO.Jarvis.Storage.IAppSettings appSettings,
                                    string appSettingsXml, string versionString, ILogHelper logger, bool usbOnly = true)
        {
            if (bgTaskHelper == null)
            {
                throw new ArgumentNullException("bgTaskHelper");
            }
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            _device = device;
            _logger = logger;
            _bgTaskHelper = bgTaskHelper;
            _fileSystem = fileSystem;
            _connectionHelper = connectionHelper;
            _appSettings = appSettings;
            _appSettingsXml = appSettingsXml;
            _versionString = versionString;
            _usbOnly = usbOnly;

            // The manager is shared through ImageObjectsLocator, so images added here are seen by
            // the pages this view model later navigates to.
            _imageObjectManager = ImageObjectsLocator.GetImageObjectManagerInstance(fileSystem, logger);

            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.ScanCapture);

            // Holds every DeviceType name followed by one blank entry; choosing the blank entry
            // makes the ForcedDeviceType setter fail to parse it and clear the forced type.
            DeviceTypeCollection = new List<string>();
            foreach (var d in Enum.GetValues(typeof(DiscoveredDevice.DeviceType)))
            {
                DeviceTypeCollection.Add(Enum.GetName(typeof(DiscoveredDevice.DeviceType), d));
            }
            DeviceTypeCollection.Add(" ");


            _forcedDeviceType = null;
        }

        /// <summary>
        /// SettingsViewModel and SourceViewModel have to be assigned before this call: the first is
        /// subscribed to right away, and the second is read by InitializeScanner, which runs from
        /// here.
        /// </summary>
        public void Init(IShellTitleBar shellTitleBar)
        {
            _shellTitleBar = shellTitleBar;

            // Monitor source selection
            SettingsViewModel.PropertyChanged += async (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case "UserSourceSelection":
                        // The UI's source index is cast straight to InputPaperSource, so a change
                        // of source makes GetSelectedFunctionalUnit ask the scanner for the
                        // matching unit and wait up to about 30 s.
                        await GetSelectedFunctionalUnit(_selectedScanner, (InputPaperSource)SettingsViewModel.UserSourceSelection);
                        break;
                    default:
                        break;
                }
            };

            //Check for unlocked printers by continually scanning
            _deviceBrowser = new MacDeviceBrowser(_logger, _usbOnly);
            //Add Event Listener for when the scanner is added
            _deviceBrowser.ScannerAddedEvent += (sender, e) =>
            {

                // Failures are logged and swallowed so that one bad report from the browser does
                // not end discovery.
                try
                {
                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Enter ScannerAddedEvent ");
                    ICScannerDevice scanner = e?.Scanner;

                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent " + scanner?.Name);

                    // Scanners reported while no device is set are neither listed nor selected.
                    if (scanner != null && _device != null)
                    {
                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent scanner " + scanner?.ToString());
                        _scannerList.Add(scanner);
                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent scannerlist " + _scannerList?.ToString());
                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent Device " + _device?.ToString());

                        // A scanner is taken when its Uuid equals the device Uuid without regard
                        // to case, or when its name starts with the device's ModelSeriesName or
                        // ModelName, compared ordinally; empty device values are skipped so they
                        // cannot match every name.
                        if ((!string.IsNullOrEmpty(_device?.Uuid) && scanner.Uuid.Equals(_device?.Uuid, StringComparison.OrdinalIgnoreCase)) ||
                                (!string.IsNullOrEmpty(_device?.ModelSeriesName) && scanner.Name.StartsWith(_device?.ModelSeriesName, StringComparison.Ordinal)) ||
                                (!string.IsNullOrEmpty(_device?.ModelName) && scanner.Name.StartsWith(_device?.ModelName, StringComparison.Ordinal)))
                        {
                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Successfully discovered scanner " + scanner.Name);

                            // A later matching scanner replaces an earlier one, and only the
                            // selected scanner gets the delegate whose events drive the rest of
                            // this class.
                            _selectedScanner = scanner;

                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Successfully discovered scanner & Selected Scanner " + _selectedScanner.Name);

                            // The delegate's handlers capture this view model, so capability, scan
                            // and error callbacks from this scanner all update the state in this
                            // class.
                            _selectedScanner.Delegate = GetDelegateForScanner();
                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent, Exit Selection");
                        }
                        else
                        {
                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerAddedEvent, Scanner not Selected");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Exception in ScannerAddedEvent" + ex);
                }
            };
            _deviceBrowser.ScannerRemovedEvent += (sender, e) =>
            {
                try
                {
                    ICScannerDevice scanner = e?.Scanner;
                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Removedscanner " + scanner?.Name);
                    if (scanner != null)
                    {
                        // Removing a scanner drops it from the list but leaves _selectedScanner as
                        // it is.
                        _scannerList?.Remove(scanner);
                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: ScannerRemovedEvent - scanner Removed from _scannerList");

                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException($"UsbScan: Exception in ScannerRemovedEvent", ex);
                }
            };

            // Without a device the browser is created but never started, and no scanner can be
            // selected.
            if (_device != null)
            {
                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Waiting to discover scanner " + _device?.ModelSeriesName);
                _deviceBrowser.Start();
                // Discarding the task lets Init return at once; InitializeScanner keeps polling
                // for the selection made by ScannerAddedEvent in the background.
                _ = InitializeScanner();
            }

        }
        /// <summary>
        /// Waits for discovery, prepares the cache folder and opens a session on the selected
        /// scanner, reporting DeviceOffline through ScannerStatusChanged when a session does not
        /// come up in time.
        /// </summary>
        public async Task InitializeScanner()
        {
            _logger?.LogEnter($"UsbScan:InitializeScanner()");
            int timeoutCounter = 0;

            // Polls every 1.5 s for at most 15 rounds, about 22.5 s, ending early once
            // ScannerAddedEvent has set _selectedScanner.
            while (_selectedScanner == null && ++timeoutCounter <= _timeout)
            {
                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), timeoutCounter =  " + timeoutCounter.ToString());
                await Task.Delay(1500);
            }

            // This counter test only chooses which log line is written; the branches below test
            // _selectedScanner itself.
            if (timeoutCounter >= _timeout)
            {
                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), we appeared to have timed-out");
            }
            else
            {
                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), we appeared to discovered scanner: " + _selectedScanner.Name);
            }

            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), _selectScanner =  " + (_selectedScanner == null ? "null" : _selectedScanner.Name));
            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), SourceViewModel.ScanAvailable =  " + SourceViewModel.ScanAvailable.ToString());
            // The not-connected notice is shown only when the source view model says scanning is
            // available; with no scanner and no scan available, execution falls through to the
            // branch below and logs an error there.
            if (_selectedScanner == null && SourceViewModel.ScanAvailable)
            {
                _logger?.LogError($"UsbScan:InitializeScanner(), Timed-out waiting for the _selectedScanner to be discovered.");
                SourceViewModel.ShowNotConnected = true;
            }
            else
            {
                // The folder is resolved once and reused by every later scan and by
                // CleanUpScanCache; the bundle name becomes the sub-folder under Application
                // Support.
                if (_destinationUrl == null)
                {
                    // The scan cache lives in the app's Application Support folder
                    // Destination URL /Users/<user>/Library/Containers/<AppBundleID>/Data/Library/Application Support/<AppName>/.hpscan
                    var docDir = NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User)[0].Path;
                    var appBundleId = NSBundle.MainBundle.InfoDictionary["CFBundleName"].ToString();
                    var scanFolder = System.IO.Path.Combine(System.IO.Path.Combine(docDir, appBundleId), ".hpscan");

                    // Creation is not intermediate (false), so this relies on the Application
                    // Support/<bundle name> folder already existing.
                    NSFileManager.DefaultManager.CreateDirectory(scanFolder, false, null);

                    // The true argument marks the URL as a directory, which the scanner needs as
                    // its DownloadsDirectory.
                    _destinationUrl = NSUrl.CreateFileUrl(scanFolder, true, null);

                }

                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), Before waits, _selectScanner =  " + (_selectedScanner == null ? null : _selectedScanner.Name));

                if (_selectedScanner != null)
                {
                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), HasOpenSession (before loop) =  " + _selectedScanner.HasOpenSession);

                    if (_selectedScanner.HasOpenSession == false)
                    {
                        // Opening a session is asynchronous in ImageCaptureCore, so the loops
                        // below poll HasOpenSession rather than relying on this call.
                        _selectedScanner.RequestOpenSession();

                        timeoutCounter = 0;

                        var osVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersion;

                        // On macOS 10.x before 10.15 the wait ends only when the session is open;
                        // on later versions it also ends once the scanner has selected a
                        // functional unit.
                        if (osVersion.Major == 10 && osVersion.Minor < 15)
                        {
                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), OSX is 15 & HasOpenSession is  " + _selectedScanner.HasOpenSession);
                            // Up to 15 rounds of 1.5 s, about 22.5 s, before giving up.
                            while (_selectedScanner.HasOpenSession == false && ++timeoutCounter <= _timeout)
                            {

                                await Task.Delay(1500);
                            }

                            if (_selectedScanner.HasOpenSession == false)
                            {
                                _logger?.LogError($"UsbScan:InitializeScanner(), Timed-out waiting for a session to be opened.");
                                ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.DeviceOffline));
                            }

                        }
                        else
                        {

                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), OSX is below 15 & HasOpenSession is  " + _selectedScanner.HasOpenSession);

                            if (_selectedScanner.SelectedFunctionalUnit == null)
                            {

                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), OSX is below 15 & SelectedFunctionalUnit is NULL  ");
                            }
                            // Up to 15 rounds of 2 s, about 30 s; the loop stops as soon as either
                            // a session is open or a functional unit is selected.
                            while (!_selectedScanner.HasOpenSession && _selectedScanner.SelectedFunctionalUnit == null && ++timeoutCounter <= _timeout)
                            {
                                await Task.Delay(2000);
                            }

                            if (!_selectedScanner.HasOpenSession && _selectedScanner.SelectedFunctionalUnit == null)
                            {
                                _logger?.LogError($"UsbScan:InitializeScanner(), Timed-out waiting for a session to be opened.");
                                ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.DeviceOffline));
                            }

                        }
                    }

                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:InitializeScanner(), HasOpenSession (after loop) =  " + _selectedScanner.HasOpenSession);
                }
                else
                {
                    _logger?.LogError($"UsbScan:InitializeScanner(), _selectedScanner was null in DidSelectFunctionUnitEvent.");
                }
            }

            _logger?.LogExit($"UsbScan:InitializeScanner()");
        }
        /// <summary>
        /// Runs synchronously: the close wait below blocks the calling thread for up to about 21 s,
        /// and _selectedScanner is cleared at the end whether or not the close succeeded.
        /// </summary>
        public void CloseSession()
        {
            _logger.LogEnter("UsbScan: CloseSession()");
            // Stopping the browser first means no new scanner can be selected while the session is
            // being torn down.
            _deviceBrowser?.Stop();

            // The cache delete starts without being awaited, so CloseSession does not wait for the
            // folder to go.
            _ = CleanUpScanCache()?.ConfigureAwait(false);

            if (_selectedScanner != null && _selectedScanner.HasOpenSession == true)
            {
                try
                {

                    _logger.LogInfo(LogLevel.CONSOLE, "_selectedScanner HasOpenSession value is TRUE");

                    // The close request is asynchronous, so the loop below polls HasOpenSession
                    // and asks again.
                    _selectedScanner?.RequestCloseSession();


                    // Result blocks until the loop finishes; the value true is never used and only
                    // makes the lambda return something.
                    var startRequestCloseSession = Task.Run(async () =>
                    {
                        int timeout = _timeout;
                        // With --timeout > 0 starting from 15 the loop runs at most 14 times,
                        // repeating the close request every 1.5 s for about 21 s in all.
                        while (_selectedScanner.HasOpenSession && --timeout > 0)
                        {
                            await Task.Delay(1500);
                            _selectedScanner?.RequestCloseSession();
                        }
                        if (_selectedScanner != null)
                        {
                            _logger.LogInfo(LogLevel.CONSOLE, "_selectedScanner HasOpenSession value just after loop" + _selectedScanner.HasOpenSession);
                        }
                        return true;
                    }).Result;

                    if (_selectedScanner != null)
                    {
                        _logger.LogInfo(LogLevel.CONSOLE, "_selectedScanner HasOpenSession value after loop" + _selectedScanner.HasOpenSession);
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogException($"UsbScan:CloseSession", e);
                }
            }
            _selectedScanner = null;
        }
        /// <summary>
        /// Makes a fixed-setting preview (150 dpi, flatbed, whole area, no compression), then
        /// blocks in a polling loop until a completion handler clears Scanning; returns true only
        /// when the unit accepted the settings and the scan was requested.
        /// </summary>
        public async Task<bool> StartPreviewScan()
        {
            bool status = false;
            bool serverAvailable = false;

            if (_device == null)
            {
                return status;
            }
            // The connection check runs on the thread pool, and Result blocks this method until it
            // answers; a USB device is verified over USB, any other over the network.
            serverAvailable = Task.Run(() => {
                return !_device.IsNetworkConnected ?
                        _connectionHelper.VerifyUsbConnection(_device) :
                        _connectionHelper.VerifyNetworkConnection(_device, true);
            }).Result;

            if (serverAvailable != false)
            {
                try
                {
                    // Asks for the unit that matches the user's paper source, which may switch
                    // units on the scanner and wait up to about 30 s.
                    ICScannerFunctionalUnit fu = await GetSelectedFunctionalUnit(_selectedScanner, SettingsViewModel.Settings.PaperSource);
                    if (fu != null)
                    {
                        // The preview needs a unit that can do an overview scan and has no scan of
                        // either kind running; otherwise the running scan is cancelled and the
                        // InProgress message is shown.
                        if (fu.CanPerformOverviewScan == true && fu.ScanInProgress == false && fu.OverviewScanInProgress == false)
                        {
                            ScanCount = 0;
                            _inPreview = true;
                            Scanning = true;

                            _shellTitleBar?.DisableNavigation(true);
                            ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.Scanning));

                            // Preview settings are built here and never stored in
                            // SettingsViewModel; only content type and colour mode come from the
                            // user.
                            ScanSettings settingsUsb = new ScanSettings()
                            {
                                Compression = ScanCompression.None,
                                PageSize = ScanPageSize.ScanAll,
                                Resolution = 150,
                                PaperSource = InputPaperSource.Flatbed,
                                Content = SettingsViewModel.Settings.Content,
                                ScanColorMode = SettingsViewModel.Settings.ScanColorMode
                            };
                            // A false result means the unit type is none of those
                            // InitializeFunctionalUnit handles, and the preview is not started.
                            if (InitializeFunctionalUnit(fu, settingsUsb))
                            {
                                // File-based transfer makes the scanner write each page as a JPEG
                                // under _destinationUrl, which DidScanEvent then loads from
                                // arg.Url.
                                _selectedScanner.TransferMode = ICScannerTransferMode.FileBased;
                                _selectedScanner.DownloadsDirectory = _destinationUrl;
                                _selectedScanner.DocumentName = "UsbPreview";
                                _selectedScanner.DocumentUti = UTType.JPEG;

                                // Colour previews use the overview scan, finished in
                                // OverviewScanCompleteEvent; any other colour mode runs a normal
                                // scan, whose page reaches DidScanEvent and lands in PreviewScan
                                // because _inPreview is set.
                                if (SettingsViewModel.Settings.ScanColorMode == ColorMode.Color)
                                {
                                    await Task.Run(async () =>
                                    {
                                        _selectedScanner.RequestOverviewScan();
                                        while (Scanning)
                                        {
                                            await Task.Delay(1000);
                                        }
                                    });
                                }
                                else
                                {
                                    await Task.Run(async () =>
                                    {
                                        _selectedScanner.RequestScan();
                                        while (Scanning)
                                        {
                                            // Don't cause stack buildup for long scans
                                            await Task.Delay(1000);
                                        }
                                    });
                                }
                                status = true;
                            }
                            else
                            {
                                _logger?.LogError($"UsbScan: Invalid scan source.");
                            }
                        }
                        else
                        {
                            _selectedScanner.CancelScan();
                            ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.InProgress));
                        }
                    }
                    else
                    {
                        _logger?.LogError($"UsbScan: Scanner didn't initialize.");
                        ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.NoDefaultDestination));
                    }

                    // The try block returns here on every path without an exception, so the lines
                    // after the catch run only after an exception.
                    _inPreview = false;
                    return status;
                }
                catch (Exception ex)
                {
                    _logger?.LogException($"UsbScan: Exception while Initiating Scan", ex);
                }

                // After an exception, navigation is released through ProcessScanComplete(false)
                // unless an error message is already on screen.
                if (!ScanErrorEncountered)
                {
                    await ProcessScanComplete(false);
                }
                _inPreview = false;
            }
            else
            {
                ScanStatusTitleString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-TitleText");
                ScanStatusBodyString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-BodyText");
                ScanStatusLinkString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-LinkText");
                ScanErrorEncountered = true;
            }

            return status;
        }


        /// <summary>
        /// Runs a full scan with the user's settings and blocks in a polling loop until
        /// ScanCompleteEvent clears Scanning; bDuplex is applied only when the unit is an ADF that
        /// supports duplex.
        /// </summary>
        public async Task<bool> StartScan(bool bDuplex)
        {
            bool status = false;
            bool serverAvailable = false;

            if (_device == null)
            {
                return status;
            }

            serverAvailable = Task.Run(() =>
            {
                return !_device.IsNetworkConnected ?
                        _connectionHelper.VerifyUsbConnection(_device) :
                        _connectionHelper.VerifyNetworkConnection(_device, true);
            }).Result;

            if (serverAvailable != false)
            {
                try
                {
                    ICScannerFunctionalUnit fu = await GetSelectedFunctionalUnit(_selectedScanner, SettingsViewModel.Settings.PaperSource);
                    if (fu != null)
                    {
                        // A unit with any scan in progress is not reused; the running scan is
                        // cancelled and the InProgress message is shown instead.
                        if (fu.ScanInProgress == false && fu.OverviewScanInProgress == false)
                        {

                            // A flatbed casts to null and passes the check below; an ADF passes
                            // only when a document is loaded, and otherwise the empty-feeder
                            // message is shown.
                            ICScannerFunctionalUnitDocumentFeeder adfFu = fu as ICScannerFunctionalUnitDocumentFeeder;

                            // No Scanning message over a blank screen when scanning from an empty ADF
                            if (adfFu == null || (adfFu != null && adfFu.DocumentLoaded))
                            {
                                _shellTitleBar?.DisableNavigation(true);
                                // Cleared before scanning so ProcessScanComplete waits for an
                                // image from this scan, not an earlier one.
                                _imageObjectManager.NewImageAvailable = false;

                                ScanCount = 0;
                                PreviewScan = null;

                                // The duplex choice is written to the settings view model because
                                // InitializeFunctionalUnit reads UserAdfOptionSelection, where 1
                                // enables duplex.
                                if (adfFu != null && adfFu.SupportsDuplexScanning)
                                {
                                    SettingsViewModel.UserAdfOptionSelection = bDuplex ? 1 : 0;
                                }

                                Scanning = true;
                                ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.Scanning));

                                // The URL list starts empty for each scan and DidScanEvent appends
                                // one URL per page.
                                _scannedUrls.Clear();

                                if (InitializeFunctionalUnit(fu, SettingsViewModel.Settings))
                                {
                                    _selectedScanner.TransferMode = ICScannerTransferMode.FileBased;
                                    _selectedScanner.DownloadsDirectory = _destinationUrl;
                                    _selectedScanner.DocumentName = "UsbScan";
                                    _selectedScanner.DocumentUti = UTType.JPEG;
                                    // The request returns at once; pages then arrive through
                                    // DidScanEvent, and ScanCompleteEvent sets Scanning to false,
                                    // which ends the loop below.
                                    _selectedScanner.RequestScan();

                                    while (Scanning)
                                    {
                                        // Don't cause stack buildup for long scans
                                        await Task.Delay(1000);
                                    }

                                    status = true;
                                }
                                else
                                {
                                    _logger?.LogError($"UsbScan: Invalid scan source.");
                                }
                            }
                            else if (adfFu != null)
                            {
                                // The flags and strings are set without calling
                                // ScannerStatusChanged, so Status keeps its previous value.
                                ScanStatusTitleString = _resourceInstance.GetString("ScanStatus-AdfEmpty-TitleText");
                                ScanStatusBodyString = _resourceInstance.GetString("ScanStatus-MacAdfEmpty-BodyText");
                                ScanStatusLinkString = _resourceInstance.GetString("ScanStatus-AdfEmpty-LinkText");
                                AdfEmptyWarning = true;
                            }
                        }
                        else
                        {
                            _selectedScanner.CancelScan();
                            ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.InProgress));
                        }
                    }
                    else
                    {
                        _logger?.LogError($"UsbScan: Scanner didn't initialize.");
                        ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.NoDefaultDestination));
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException($"UsbScan: Exception while Initiating Scan", ex);
                }
            }
            else
            {
                ScanStatusTitleString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-TitleText");
                ScanStatusBodyString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-BodyText");
                ScanStatusLinkString = _resourceInstance.GetString("ScanStatus-ScanUnreachable-LinkText");
                ScanErrorEncountered = true;
            }

            return status;
        }

        /// <summary>
        /// Called when the user dismisses a status message; pages scanned so far lead to
        /// navigation, otherwise only navigation is re-enabled and the error flag is cleared.
        /// </summary>
        public async Task AcknowledgeStatus()
        {
            await ProcessScanComplete(ScanCount > 0);
        }

        /// <summary>
        /// Cancels only while Scanning is true and a scanner is selected, then always shows the
        /// InProgress message.
        /// </summary>
        public async Task CancelScan()
        {
            // Task.Delay(0) is already completed, so the rest of the method runs synchronously
            // before the caller resumes.
            await Task.Delay(0);

            if (CanCancelScan() && _selectedScanner != null)
            {
                _selectedScanner.CancelScan();
            }

            // Editing is allowed after a cancel once at least one page has arrived, e.g. 2 pages
            // scanned before cancel gives true while Scanning is false.
            CanEditScan = !_inScanCommand && ScanCount > 0;
            ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.InProgress));
        }

        public async Task DetermineScannerCapabilities()
        {
            await Task.Delay(0);
        }

        /// <summary>
        /// Deletes the whole cache folder named by _destinationUrl; the folder lookup sits outside
        /// the try, so only failures from the delete itself are logged here.
        /// </summary>
        public async Task CleanUpScanCache()
        {
            var folder = await _fileSystem?.GetFolderFromPathAsync(_destinationUrl?.Path);

            try
            {
                await folder?.DeleteAsync();
            }

            catch (Exception ex)
            {
                _logger?.LogException($"UsbScan: Exception while clearing scan cache", ex);
            }
        }
        /// <summary>
        /// Builds the key from the Status property together with the suffix, e.g. Status
        /// ScanSuccessful and "-TitleText" gives "ScanStatus-ScanSuccessful-TitleText"; a missing
        /// resource yields an empty string because bReturnID is false.
        /// </summary>
        public string GetScanStatusString(ScanStatus status, string suffix)
        {
            string statusString = Status.ToString();
            return GetString($"ScanStatus-{statusString}{suffix}", false);
        }
        /// <summary>
        /// Fills the three status strings and decides whether the UI shows an error call to action
        /// and an acknowledge button; ScanErrorEncountered set here also stops completion from
        /// navigating.
        /// </summary>
        public void SetScanStatusStrings(ScanStatus status = ScanStatus.None)
        {
            // tell the UI to show the string, with the requirement of having to press a button to get back to ready
            bool showErrorCallToAction = false;

            // tell the UI that there needs to be an acknowedge button
            bool showAcknowledge = false;

            string titleString = string.Empty;
            string bodyString = string.Empty;
            string linkString = string.Empty;

            if (_resourceInstance != null)
            {
                titleString = GetScanStatusString(status, TITLE);
                bodyString = GetScanStatusString(status, BODY);
                linkString = GetScanStatusString(status, LINK);
            }

            // Statuses not listed in the switch keep both flags false, the same as the statuses in
            // the last group.
            switch (status)
            {
                case ScanStatus.InProgress:
                case ScanStatus.DeviceOffline:
                case ScanStatus.NoDefaultDestination:
                case ScanStatus.ServerBusy:
                case ScanStatus.AdfCoverOpen:
                case ScanStatus.AdfJammed:
                case ScanStatus.AdfNeedsPickup:
                case ScanStatus.ProcessingImage:
                case ScanStatus.ScanContentInvalid:
                    // Every status in this group counts as an error, so ScanCompleteEvent will not
                    // call ProcessScanComplete until the user acknowledges.
                    showErrorCallToAction = true;
                    showAcknowledge = true;
                    break;

                case ScanStatus.ScanSuccessful:
                    showAcknowledge = true;
                    // Any {0} placeholder in the success body text is filled with the page count,
                    // e.g. 3 pages scanned puts 3 there.
                    bodyString = string.Format(bodyString, ScanCount);
                    break;
                // these status do not have anything different
                case ScanStatus.None:
                case ScanStatus.Starting:
                case ScanStatus.Scanning:
                case ScanStatus.Preparing:
                case ScanStatus.Saving:
                case ScanStatus.Finalizing:
                    break;
            }

            ScanStatusTitleString = titleString;
            ScanStatusBodyString = bodyString;
            ScanStatusLinkString = linkString;
            ScanErrorEncountered = showErrorCallToAction;
            ShowStatusAcknowledge = showAcknowledge;
        }

        public void GoToStatusHelp()
        {
        }

        // needed to make control enable or disable in the UI feedback
        private bool CanStartScan()
        {
            return !_inScanCommand;
        }

        /// <summary>
        /// Used by CancelScan, so a cancel is passed to the scanner only while Scanning is true.
        /// </summary>
        private bool CanCancelScan()
        {
            return _inScanCommand;
        }

        private bool CanRotateImage()
        {
            return CanEditScan;
        }

        /// <summary>
        /// Releases navigation and, when bMoveToNextPage is true, waits for the image manager and
        /// opens either document extraction or scan results; in every case it records
        /// ScanCompleteValue in app settings and clears the error flag.
        /// </summary>
        private async Task ProcessScanComplete(bool bMoveToNextPage)
        {
            _shellTitleBar?.DisableNavigation(false);
            if (bMoveToNextPage)
            {
                // The ProcessingImage message is shown only when the manager has no current object
                // yet and source selection 0 is active.
                if (_imageObjectManager?.CurrentObj == null && SettingsViewModel.UserSourceSelection == 0)
                {
                    ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.ProcessingImage));
                }

                // Polls every 100 ms with no time limit, so navigation waits until the image
                // manager reports NewImageAvailable, which StartScan cleared before scanning.
                while (_imageObjectManager.NewImageAvailable == false)
                {
                    await Task.Delay(100);
                }

                // After the wait above NewImageAvailable is true, so IsFlatBed alone chooses
                // between DocExtract and ScanResults.
                var extensionNavParamUsb = new ScanCaptureNavParms(CurrentFlowEnum.Scan);
                extensionNavParamUsb.IsPhoto = (SettingsViewModel.Settings.Content == PageContent.Photo);
                // Newly captured photos are part of doc extraction when the option to do so is selected
                if (_imageObjectManager.NewImageAvailable && IsFlatBed)
                {
                    _shellTitleBar?.NavigateTo(PageId.DocExtract, extensionNavParamUsb);
                }
                else
                {
                    _shellTitleBar?.NavigateTo(PageId.ScanResults, extensionNavParamUsb);
                }

            }

            // Stored as the string "True" under ScanCompleteValue, using the settings file and
            // version passed to the constructor.
            await _appSettings.SaveAppSetting(_appSettingsXml, _versionString, "ScanCompleteValue", Boolean.TrueString);
            ScanErrorEncountered = false;
        }
        
        /// <summary>
        /// The single path by which a status reaches the UI: Status is stored, the matching strings
        /// are loaded, and during Scanning the page line is set for a preview or for the first
        /// page.
        /// </summary>
        private void ScannerStatusChanged(object sender, ScanStatusEventArgs args)
        {
            Status = args.Status;
            // Status has been assigned just before this call, so GetScanStatusString, which reads
            // Status, and the switch on the parameter see the same value.
            SetScanStatusStrings(Status);

            // HACK: The use of state management here to control string changes
            // would not be necessary if we could use pdm for Gotham release
            if (Status == ScanStatus.Scanning)
            {
                // Once pages arrive, DidScanEvent takes over ScanPageString, so here it is set
                // only for a preview or while ScanCount is still 0.
                if (_inPreview)
                {
                    ScanPageString = GetString("ScanPagePreviewing");
                }
                else if (ScanCount == 0)
                {
                    ScanPageString = GetScanStatusString(Status, BODY);
                }
            }
        }
        /// <summary>
        /// Returns the resource text, or for a missing or empty resource either the key itself or,
        /// with bReturnID false, an empty string.
        /// </summary>
        private string GetString(string id, bool bReturnID = true)
        {
            string value = _resourceInstance.GetString(id);

            if (!String.IsNullOrEmpty(value))
            {
                return value;
            }

            return bReturnID ? id : string.Empty;
        }

        /// <summary>
        /// Builds a new delegate for the selected scanner and wires each of its events to this view
        /// model; the handlers read _selectedScanner, SettingsViewModel and _inPreview when they
        /// run, not when they are attached.
        /// </summary>
        private MacScannerDelegate GetDelegateForScanner()
        {
            //To get list of external scanners
            _logger?.LogInfo(LogLevel.CONSOLE, $"MacScanViewModel : Enter GetDelegateForScanner");
            MacScannerDelegate scannerDelegate = new MacScannerDelegate(_resourceInstance, _logger);
            // Turns the scanner's newly selected functional unit into capabilities, page sizes and
            // settings on SettingsViewModel, and clears _waitingForNewFu at the end so
            // GetSelectedFunctionalUnit can stop waiting.
            scannerDelegate.DidSelectFunctionUnitEvent += (Delegate, arg) =>
            {
                _logger?.LogInfo(LogLevel.CONSOLE, $"MacScanViewModel : Enter DidSelectFunctionUnitEvent");
                _logger?.LogEnter($"UsbScan: scannerDelegate.DidSelectFunctionUnitEvent");
                try
                {
                    if (_selectedScanner != null)
                    {
                        List<string> PageSizeList;
                        _logger?.LogInfo(LogLevel.CONSOLE, $"MacScanViewModel :  DidSelectFunctionUnitEvent Scanner" + _selectedScanner.Name);
                        var osVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Selected FU for " + _selectedScanner.Name);
                        System.Console.WriteLine($"UsbScan: Selected FU for " + _selectedScanner.Name);
                        // The capabilities object is updated and then assigned back at the end so
                        // the settings view model sees the change.
                        var scannerCaps = SettingsViewModel.ScannerCapabilities;

                        //Keeping the previously loaded resolution , rather returning NULL from IXVEVO SW layer
                        if (scannerCaps.supportedAdfResolutions == null)
                        {
                            // Empty lists stand in for null so the Count == 0 tests below decide
                            // whether resolutions still have to be loaded.
                            scannerCaps.supportedAdfResolutions = new List<Res>();
                        }
                        if (scannerCaps.supportedFlatbedResolutions == null)
                        {
                            scannerCaps.supportedFlatbedResolutions = new List<Res>();
                        }

                        // This is the unit the scanner just selected, which may differ from the
                        // one the user's source setting asks for.
                        ICScannerFunctionalUnit fu = _selectedScanner.SelectedFunctionalUnit;

                        if (fu != null)
                        {
                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: SelectedFunctionalUnit is non-NULL.");
                            ICScannerFunctionalUnitType fuType = fu.Type;
                            // The available types arrive as numbers and are compared to the enum
                            // values; any type that is neither flatbed nor feeder is counted as a
                            // flatbed.
                            var arr = _selectedScanner.AvailableFunctionalUnitTypes;
                            if (arr != null)
                            {
                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Checking AvailableFunctionalUnitTypes.");
                                foreach (var fut in arr)
                                {
                                    if (fut.Int32Value == (int)ICScannerFunctionalUnitType.Flatbed)
                                    {
                                        scannerCaps.hasFlatbed = true;
                                    }
                                    else if (fut.Int32Value == (int)ICScannerFunctionalUnitType.DocumentFeeder)
                                    {
                                        scannerCaps.hasAdf = true;
                                    }
                                    else
                                    {
                                        scannerCaps.hasFlatbed = true;
                                    }
                                }
                            }

                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Start Checking SupportedResolutions.");

                            // Resolutions are read only when the matching list is still empty, so
                            // the first list loaded for ADF or flatbed is kept for the session.
                            if (fu.SupportedResolutions != null && fu.SupportedResolutions.Count > 0)
                            {
                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Got SupportedResolutions from the scanner.");

                                if (fuType == ICScannerFunctionalUnitType.DocumentFeeder && scannerCaps.supportedAdfResolutions.Count == 0)
                                {
                                    int ndx = 0;
                                    // EnumerateIndexes walks the NSIndexSet of resolutions in
                                    // ascending order; 400, 600 and 1200 are left out for the ADF,
                                    // e.g. {75, 150, 300, 600} gives 75, 150 and 300.
                                    fu.SupportedResolutions.EnumerateIndexes(delegate (nuint idx, ref bool stop)
                                    {
                                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Got resolution for ADF: " + idx.ToString());

                                        // ADF is giving incorrect values without this check
                                        if (idx != 400 && idx != 600 && idx != 1200)
                                        {
                                            Res res = new Res { x = (int)idx, y = (int)idx };
                                            scannerCaps.supportedAdfResolutions.Add(res);
                                            ndx++;
                                        }
                                    });
                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Exited ADF Resolution");
                                }
                                else if (fuType != ICScannerFunctionalUnitType.DocumentFeeder && scannerCaps.supportedFlatbedResolutions.Count == 0)
                                {
                                    int ndx = 0;
                                    // The flatbed list takes every reported resolution, with x and
                                    // y both set to the same dpi.
                                    fu.SupportedResolutions.EnumerateIndexes(delegate (nuint idx, ref bool stop)
                                    {
                                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Got resolution for flatbed: " + idx.ToString());
                                        Res res = new Res { x = (int)idx, y = (int)idx };
                                        scannerCaps.supportedFlatbedResolutions.Add(res);
                                        ndx++;
                                    });
                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Exit  flatbed Resolution");
                                }
                            }

                            // A scanner without a feeder gets a copy of the current settings with
                            // PaperSource forced to Flatbed, so the ADF wait below can never start
                            // for it.
                            if (scannerCaps.hasAdf == false)
                            {
                                SettingsViewModel.Settings = new ScanSettings()
                                {
                                    Compression = SettingsViewModel.Settings.Compression,
                                    PageSize = SettingsViewModel.Settings.PageSize,
                                    Resolution = SettingsViewModel.Settings.Resolution,
                                    PaperSource = InputPaperSource.Flatbed,
                                    Content = SettingsViewModel.Settings.Content,
                                    ScanColorMode = SettingsViewModel.Settings.ScanColorMode
                                };
                            }

                            // The settings want the feeder but the scanner selected another unit,
                            // so a switch to the feeder is requested in the background and this
                            // handler waits for the next selection instead of filling in page
                            // sizes.
                            if (SettingsViewModel.Settings.PaperSource == InputPaperSource.AutoDocumentFeeder && fu.Type != ICScannerFunctionalUnitType.DocumentFeeder)
                            {
                                // ADF missing, wait or get the Flatbed instead
                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Waiting for ICScannerFunctionalUnitType.DocumentFeeder");
                                _ = Task.Run(async () =>
                                {
                                    _ = await GetSelectedFunctionalUnit(_selectedScanner, SettingsViewModel.Settings.PaperSource);
                                });
                                // This return leaves the handler before _waitingForNewFu is
                                // cleared at its end; GetSelectedFunctionalUnit in the background
                                // has set it and waits for the next selection.
                                return;
                            }

                            _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Start checking SupportedPagesizeList");
                            List<string> supportedPageSizes = new List<string>();
                            // Reference order for sorting: All, Letter, A4, Legal, 4x6, 5x7. It
                            // uses the same GetString values that go into supportedPageSizes, so
                            // the IndexOf lookups match.
                            PageSizeList = new List<string>() { GetString("PageSizeAll"),GetString("PageSizeLetter"),GetString("PageSizeA4"),
                                GetString("PageSizeLegal"),GetString("PageSize4by6"),GetString("PageSize5by7")};

                            // No Scanning message over a blank screen when scanning from an empty ADF
                            if (fuType == ICScannerFunctionalUnitType.DocumentFeeder)
                            {
                                // Only on macOS 10.x before 10.15 is the source index forced to 0
                                // for the feeder; the flatbed branch forces 1.
                                if (osVersion.Major == 10 && osVersion.Minor < 15)
                                {
                                    // for adf we don't have a radio button as VM code is not checking for the radio option in adf sequence
                                    SettingsViewModel.UserSourceSelection = 0;
                                }
                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Selected functional unit is DocumentFeeder.");

                                ICScannerFunctionalUnitDocumentFeeder fu2 = fu as ICScannerFunctionalUnitDocumentFeeder;
                                if (fu2 != null)
                                {
                                    var uiSupportedTypes = fu2.SupportedDocumentTypes;

                                    // The page size map is rebuilt from scratch for each selected
                                    // unit, with ScanAll always first.
                                    if (SettingsViewModel.DictDisplayPageSizeMac != null && SettingsViewModel.DictDisplayPageSizeMac.Count > 0)
                                    {
                                        SettingsViewModel.DictDisplayPageSizeMac.Clear();
                                    }

                                    supportedPageSizes.Add(GetString("PageSizeAll"));
                                    SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.ScanAll, "PageSizeAll");
                                    // Only A4, US Letter, US Legal, 4R and 5R document types are
                                    // mapped; other types the scanner reports add no page size.
                                    foreach (var uiType in uiSupportedTypes)
                                    {
                                        switch ((ulong)uiType)
                                        {
                                            case (ulong)ICScannerDocumentType.A4:   //1
                                                supportedPageSizes.Add(GetString("PageSizeA4"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.A4, "PageSizeA4");
                                                break;
                                            case (ulong)ICScannerDocumentType.USLetter://3
                                                supportedPageSizes.Add(GetString("PageSizeLetter"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Letter, "PageSizeLetter");
                                                break;
                                            case (ulong)ICScannerDocumentType.USLegal:
                                                supportedPageSizes.Add(GetString("PageSizeLegal"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Legal, "PageSizeLegal");
                                                break;
                                            case (ulong)ICScannerDocumentType.FourR: //62
                                                supportedPageSizes.Add(GetString("PageSize4by6"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Photo, "PageSize4by6");
                                                break;
                                            case (ulong)ICScannerDocumentType.FiveR: //63
                                                supportedPageSizes.Add(GetString("PageSize5by7"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Photo5by7, "PageSize5by7");
                                                break;
                                        }
                                    }
                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Got SupportedPagesizeList for ADF");
                                    // Sorting by position in PageSizeList fixes the display order,
                                    // e.g. reported A4 then USLetter gives All, Letter, A4.
                                    supportedPageSizes.Sort((x, y) => PageSizeList.IndexOf(x).CompareTo(PageSizeList.IndexOf(y)));
                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:  SupportedPagesizeList Sorted");

                                    // IsDuplexSupported is only ever set to true here, never
                                    // reset, for a feeder that reports duplex support.
                                    if (fu2.SupportsDuplexScanning)
                                    {
                                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: SupportsDuplexScanning");
                                        SettingsViewModel.IsDuplexSupported = true;
                                    }
                                    else
                                    {
                                        _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: NotSupportsDuplexScanning.");
                                    }
                                }

                                // The feeder preselects index 1 of the page size collection, while
                                // the flatbed branch below preselects index 0.
                                SettingsViewModel.UserPageSizeSelectionMacUsb = 1;
                            }
                            else
                            {
                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Selected functional unit is Flatbed.");

                                ICScannerFunctionalUnitFlatbed fu2 = fu as ICScannerFunctionalUnitFlatbed;
                                if (fu2 != null)
                                {

                                    var uiSupportedTypes = fu2.SupportedDocumentTypes;

                                    if (SettingsViewModel.DictDisplayPageSizeMac != null && SettingsViewModel.DictDisplayPageSizeMac.Count > 0)
                                    {
                                        SettingsViewModel.DictDisplayPageSizeMac.Clear();
                                    }

                                    supportedPageSizes.Add(GetString("PageSizeAll"));
                                    SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.ScanAll, "PageSizeAll");
                                    foreach (var uiType in uiSupportedTypes)
                                    {
                                        switch ((ulong)uiType)
                                        {
                                            case (ulong)ICScannerDocumentType.A4:
                                                supportedPageSizes.Add(GetString("PageSizeA4"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.A4, "PageSizeA4");
                                                break;
                                            case (ulong)ICScannerDocumentType.USLetter:
                                                supportedPageSizes.Add(GetString("PageSizeLetter"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Letter, "PageSizeLetter");
                                                break;
                                            case (ulong)ICScannerDocumentType.USLegal:
                                                supportedPageSizes.Add(GetString("PageSizeLegal"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Legal, "PageSizeLegal");
                                                break;
                                            case (ulong)ICScannerDocumentType.FourR:
                                                supportedPageSizes.Add(GetString("PageSize4by6"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Photo, "PageSize4by6");
                                                break;
                                            case (ulong)ICScannerDocumentType.FiveR:
                                                supportedPageSizes.Add(GetString("PageSize5by7"));
                                                SettingsViewModel.DictDisplayPageSizeMac.Add(ScanPageSize.Photo5by7, "PageSize5by7");
                                                break;

                                        }
                                    }

                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Got SupportedPagesizeList for ADF");
                                    supportedPageSizes.Sort((x, y) => PageSizeList.IndexOf(x).CompareTo(PageSizeList.IndexOf(y)));
                                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan:  SupportedPagesizeList Sorted");
                                }

                                if (osVersion.Major == 10 && osVersion.Minor < 15)
                                {
                                    SettingsViewModel.UserSourceSelection = 1;
                                }

                                _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: got SupportedPagesizeList for Flatbed ");
                                SettingsViewModel.UserPageSizeSelectionMacUsb = 0;
                            }
                            // Published after the capability changes, the page size list and
                            // capabilities replace the previous ones, and the resolution
                            // collection is cleared for the settings view model to rebuild.
                            SettingsViewModel.MacUsbPageSizeCollection = supportedPageSizes;
                            SettingsViewModel.ScannerCapabilities = scannerCaps;
                            SettingsViewModel.ResolutionCollection = null;
                        }
                        else
                        {
                            _logger?.LogError($"UsbScan: _selectedScanner was null in DidSelectFunctionUnitEvent.");
                        }
                    }
                    else
                    {
                        _logger?.LogError($"UsbScan: SelectedFunctionalUnit is null in DidSelectFunctionUnitEvent.");
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogException($"UsbScan: scannerDelegate.DidSelectFunctionUnitEvent", e);
                }
                // Reached after success or a logged exception, so a waiting
                // GetSelectedFunctionalUnit resumes; it is not reached after the early return for
                // the missing feeder.
                _waitingForNewFu = false;
                _logger?.LogExit($"UsbScan: scannerDelegate.DidSelectFunctionUnitEvent");
            };

            scannerDelegate.SessionOpenEvent += (Delegate, arg) =>
            {
                if (_selectedScanner != null)
                {
                    _logger?.LogInfo(LogLevel.CONSOLE, $"UsbScan: Session opened for " + _selectedScanner?.Name);
                    System.Console.WriteLine($"UsbScan: Session opened for " + _selectedScanner?.Name);
                }
            };

            // Handles one finished page: its pixel size comes from loading the file, its URL is
            // recorded, ScanCount goes up, and the image goes either to PreviewScan or to the
            // image manager.
            scannerDelegate.DidScanEvent += async (Delegate, arg) =>
            {
                try
                {
                    var nsimage = new NSImage(arg.Url);
                    _scannedUrls.Add(arg.Url);
                    ScanCount++;

                    // ScanResolution is the value InitializeFunctionalUnit applied, not the one
                    // the user asked for, e.g. a 200 dpi request on a 150/300 scanner records 300.
                    var scannedobj = new CapturedImage(arg.Url.Path, (int)nsimage.Size.Width, (int)nsimage.Size.Height, ScanResolution);
                    if (_inPreview)
                    {
                        PreviewScan = scannedobj;
                    }
                    else
                    {
                        // Adding to the manager is what lets ProcessScanComplete's wait on
                        // NewImageAvailable end.
                        await _imageObjectManager.Add(scannedobj, true);
                        CanEditScan = true;
                        if (ScanCount > 0)
                        {
                            // The page line shows the number of the page now being scanned, e.g.
                            // after the first page arrives it shows 2.
                            ScanPageString = string.Format(GetString("ScanPageScanning"), ScanCount + 1);
                        }
                        CurrentItem = scannedobj;
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException($"scannerDelegate.DidScanEvent", ex);
                }
            };

            // Ends a normal scan: it reports the result to tracking, maps a scan with no pages and
            // no error to ServerBusy, and navigates only when no error message is showing.
            scannerDelegate.ScanCompleteEvent += async (Delegate, arg) =>
            {
                Pdsmq.Api.ScanAcquireTaskHandle scanAcquireTask = default(Pdsmq.Api.ScanAcquireTaskHandle);

                try
                {
                    // Cleared first, so the waiting loop in StartScan or StartPreviewScan ends
                    // even if tracking throws. A preview ends here without tracking or navigation,
                    // with navigation enabled again.
                    bool inPreview = _inPreview;
                    Scanning = false;
                    if (inPreview)
                    {
                        _shellTitleBar?.DisableNavigation(false);
                        return;
                    }

                    // Without a tracker instance the handle stays at its default and is still
                    // passed to TrackScanJobCompletion, which does nothing in that case.
                    if (TrackerSingleton.Instance != null)
                    {
                        scanAcquireTask = await TrackerSingleton.Instance.PdsmqApi.ScanAcquireInitiatedAsync(null, null);
                    }

                    // The result is "error_<Status>" when an error was flagged, "success" when at
                    // least one page arrived, and "unknown" otherwise.
                    string scantaskResult = GenericTaskResult.unknown.ToString();
                    if (ScanErrorEncountered)
                    {
                        scantaskResult = $"{GenericTaskResult.error.ToString()}_{Status.ToString()}";
                    }
                    else if (ScanCount > 0)
                    {
                        scantaskResult = GenericTaskResult.success.ToString();
                    }
                    TrackScanJobCompletion(scanAcquireTask, SettingsViewModel.Settings, scantaskResult);

                    // With no pages and no error, ServerBusy is shown; SetScanStatusStrings counts
                    // it as an error, so the check below skips navigation and the user has to
                    // acknowledge.
                    if (scantaskResult == GenericTaskResult.unknown.ToString() && ScanCount == 0)
                    {
                        ScannerStatusChanged(this, new ScanStatusEventArgs(ScanStatus.ServerBusy));
                    }

                    if (!ScanErrorEncountered)
                    {
                        await ProcessScanComplete(ScanCount > 0);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException($"scannerDelegate.ScanCompleteEvent", ex);
                }
            };
            // Scanning from the photo area over USB
            // Solution: To find out if overview scan is completed or not and also Added 'AcknowledgeStatus' event
            scannerDelegate.OverviewScanCompleteEvent += (Delegate, arg) =>
            {
                try
                {
                    // Cleared first so the loop in StartPreviewScan ends even if writing the
                    // preview fails below.
                    Scanning = false;

                    //Changes as per the implementation with arm64 SDK, we check the OverviewImage for preview.
                    ICScannerFunctionalUnit fu = _selectedScanner.SelectedFunctionalUnit;

                    // Only the overview image of the selected unit is used; when it is null no
                    // file is written and PreviewScan is left unchanged.
                    if (fu.OverviewImage != null)
                    {
                        string newFileName = System.IO.Path.Combine(_destinationUrl.Path, @"UsbPreview.png");
                        // The image goes to a fixed name in the cache folder, so each preview
                        // overwrites the previous one; the count 1 means the file holds one image.
                        CGImageDestination destination = CGImageDestination.Create(new NSUrl(newFileName, false), UTType.JPEG, 1);
                        destination.AddImage(fu.OverviewImage, (CGImageDestinationOptions)null);
                        destination.Close();

                        // A one-page scan PDF is reviewed as page 1 of 1, not of 2
                        ScanCount++;

                        // A photo scanned with the photo optimizer is saved as portrait, not landscape
                        PreviewScan = new CapturedImage(newFileName, (int)fu.OverviewImage.Width, (int)fu.OverviewImage.Height, (int)fu.Resolution);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException("ScanUSB : Exception in OverviewScanCompleteEvent ", ex);
                }

            };

            scannerDelegate.ScanStatusEvent += (Delegate, arg) =>
            {
            };

            // Puts the scanner's own error title, description and link on screen and flags the
            // error, which later stops ScanCompleteEvent from navigating.
            scannerDelegate.ScanErrorEvent += (Delegate, arg) =>
            {
                try
                {
                    _logger?.LogError(arg?.Description, method: arg?.Method);
                    ScanStatusTitleString = (arg?.Title);
                    ScanStatusBodyString = (arg?.Description);
                    ScanStatusLinkString = (arg?.Link);
                    ScanErrorEncountered = true;
                }
                catch (Exception ex)
                {
                    _logger?.LogException("ScanUSB : Exception in ScanErrorEvent ", ex);
                }
            };

            return scannerDelegate;
        }

        /// <summary>
        /// A one-argument call binds here rather than to the two-parameter overload, because C#
        /// prefers the candidate that needs no default argument; both give back the key when the
        /// resource is missing or empty.
        /// </summary>
        private string GetString(string id)
        {
            string value = _resourceInstance.GetString(id);

            if (!String.IsNullOrEmpty(value))
            {
                return value;
            }

            return id;
        }

        private T GetAttribute<T>(Enum enumValue) where T : Attribute
        {
            return enumValue.GetType().GetTypeInfo().GetDeclaredField(enumValue.ToString()).GetCustomAttribute<T>();
        }

        /// <summary>
        /// Applies page size, duplex, resolution and colour settings to the unit; returns false,
        /// leaving the unit unchanged, when the unit is not a feeder, flatbed or transparency unit.
        /// </summary>
        private bool InitializeFunctionalUnit(ICScannerFunctionalUnit fu, ScanSettings settings)
        {
            bool status = true;

            // The feeder is set by document type, and any page size without a mapping, such as
            // ScanAll, falls back to the Default type.
            if (fu.Type == ICScannerFunctionalUnitType.DocumentFeeder)
            {
                ICScannerFunctionalUnitDocumentFeeder adfFu = (ICScannerFunctionalUnitDocumentFeeder)fu;


                if (settings.PageSize == ScanPageSize.Letter)
                {
                    adfFu.DocumentType = ICScannerDocumentType.USLetter;
                }
                else if (settings.PageSize == ScanPageSize.A4)
                {
                    adfFu.DocumentType = ICScannerDocumentType.A4;
                }
                else if (settings.PageSize == ScanPageSize.Legal)
                {
                    adfFu.DocumentType = ICScannerDocumentType.USLegal;
                }
                else if (settings.PageSize == ScanPageSize.Photo)
                {
                    adfFu.DocumentType = ICScannerDocumentType.FourR;
                }
                else if (settings.PageSize == ScanPageSize.Photo5by7)
                {
                    adfFu.DocumentType = ICScannerDocumentType.FiveR;
                }
                else
                {
                    adfFu.DocumentType = ICScannerDocumentType.Default;
                }

            }
            else if (fu.Type == ICScannerFunctionalUnitType.Flatbed)
            {
                ICScannerFunctionalUnitFlatbed flatbedUnit = (ICScannerFunctionalUnitFlatbed)fu;

                // The measurement unit is set to inches before the scan area, so the rectangles
                // below are in inches, e.g. A4 is 8.27 by 11.69.
                flatbedUnit.MeasurementUnit = ICScannerMeasurementUnit.Inches;

                if (flatbedUnit.Type == ICScannerFunctionalUnitType.Flatbed)
                {
                    if (settings.PageSize == ScanPageSize.Letter)
                    {
                        flatbedUnit.ScanArea = new CGRect(0, 0, 8.50, 11.00);
                    }
                    else if (settings.PageSize == ScanPageSize.A4)
                    {
                        flatbedUnit.ScanArea = new CGRect(0, 0, 8.27, 11.69);
                    }
                    else if (settings.PageSize == ScanPageSize.Legal)
                    {
                        flatbedUnit.ScanArea = new CGRect(0, 0, 8.5, 14.00);
                    }
                    else if (settings.PageSize == ScanPageSize.Photo)
                    {
                        flatbedUnit.ScanArea = new CGRect(0, 0, 4.00, 6.00);
                    }
                    else if (settings.PageSize == ScanPageSize.Photo5by7)
                    {
                        flatbedUnit.ScanArea = new CGRect(0, 0, 5.00, 7.00);
                    }
                    else
                    {
                        // ScanAll and any unmapped size use the whole physical bed of the unit.
                        flatbedUnit.ScanArea = new CGRect(0, 0, flatbedUnit.PhysicalSize.Width, flatbedUnit.PhysicalSize.Height);
                    }

                }
            }
            else if (fu.Type == ICScannerFunctionalUnitType.PositiveTransparency)
            {
                // Transparency units scan their full physical size, and the area is left unchanged
                // when the unit reports an empty size.
                CGSize size = CGSize.Empty;
                size = fu.PhysicalSize;
                if (size != CGSize.Empty)
                {
                    fu.ScanArea = new CGRect(0, 0, size.Width, size.Height);
                }
            }
            else if (fu.Type == ICScannerFunctionalUnitType.NegativeTransparency)
            {
                CGSize size = CGSize.Empty;
                size = fu.PhysicalSize;
                if (size != CGSize.Empty)
                {
                    fu.ScanArea = new CGRect(0, 0, size.Width, size.Height);
                }
            }
            else
            {
                status = false;
            }

            if (status == true)
            {
                ICScannerFunctionalUnitDocumentFeeder adfFu = fu as ICScannerFunctionalUnitDocumentFeeder;
                if (adfFu != null && adfFu.SupportsDuplexScanning)
                {
                    // Duplex is taken from UserAdfOptionSelection, where 1 turns it on; StartScan
                    // writes that value from bDuplex, and a preview leaves it as it was.
                    var enableDuplex = SettingsViewModel.UserAdfOptionSelection == 1;
                    adfFu.DuplexScanningEnabled = enableDuplex;
                }

                // Picks the smallest supported resolution at or above the requested one, e.g. 200
                // requested with {75, 150, 300} supported gives 300, and uses it for both overview
                // and normal scans.
                var borrow = fu.SupportedResolutions.IndexGreaterThanOrEqual((nuint)settings.Resolution);
                fu.OverviewResolution = borrow;
                fu.Resolution = borrow;
                ScanResolution = (int)borrow;

                // Always use RGB or 8-Bit Grayscale
                if (settings.ScanColorMode == ColorMode.Color)
                {
                    fu.BitDepth = ICScannerBitDepth.Bits8;
                    fu.PixelDataType = ICScannerPixelDataType.Rgb;
                }
                else
                {
                    fu.BitDepth = ICScannerBitDepth.Bits8;
                    fu.PixelDataType = ICScannerPixelDataType.Gray;
                }
            }

            return status;
        }

        // Make sure the correct function unit type is selected
        private async Task<ICScannerFunctionalUnit> GetSelectedFunctionalUnit(ICScannerDevice scanner, InputPaperSource source)
        {
            // Returns the unit that matches source, asking the scanner to switch units when
            // needed; it returns null for no scanner, no selected unit, or a switch that times out
            // after about 30 s.
            ICScannerFunctionalUnit fu = null;

            if (scanner != null)
            {
                fu = scanner.SelectedFunctionalUnit;
                if (fu != null)
                {
                    // A source that is neither Flatbed nor AutoDocumentFeeder, or a unit that
                    // already matches, triggers no switch and returns the current unit.
                    if (source == InputPaperSource.Flatbed && fu.Type != ICScannerFunctionalUnitType.Flatbed)
                    {
                        _waitingForNewFu = true;
                        scanner.RequestSelectFunctionalUnit(ICScannerFunctionalUnitType.Flatbed);
                    }
                    else if (source == InputPaperSource.AutoDocumentFeeder && fu.Type != ICScannerFunctionalUnitType.DocumentFeeder)
                    {
                        _waitingForNewFu = true;
                        scanner.RequestSelectFunctionalUnit(ICScannerFunctionalUnitType.DocumentFeeder);
                    }
                    // The flag is also checked when no switch was requested here, so a wait left
                    // from the feeder request in DidSelectFunctionUnitEvent is also awaited.
                    if (_waitingForNewFu)
                    {
                        int timeoutCounter = 0;
                        while (_waitingForNewFu && ++timeoutCounter <= _timeout)
                        {
                            await Task.Delay(2000);
                        }

                        // The unit is read only after the handler has cleared the flag; after a
                        // timeout null is returned and the flag is reset so later calls do not
                        // wait on a stale request.
                        fu = _waitingForNewFu ? null : scanner.SelectedFunctionalUnit;

                        if (_waitingForNewFu)
                        {
                            _logger?.LogError($"UsbScan: Timed-out waiting for a new FunctionalUnit.");
                            _waitingForNewFu = false;
                        }
                    }
                }
            }
            return fu;
        }

        /// <summary>
        /// Maps the current settings to tracking values and reports completion with the page count;
        /// it reads SettingsViewModel.Settings for every mapping, and values without a case keep
        /// the enum default.
        /// </summary>
        private void TrackScanJobCompletion(Pdsmq.Api.ScanAcquireTaskHandle scanAcquireTask, ScanSettings settings, string scantaskResult)
        {
            if (TrackerSingleton.Instance != null)
            {
                try
                {
                    Pdsmq.Api.ScanShortcutType targetShortcut = default(Pdsmq.Api.ScanShortcutType);
                    Pdsmq.Api.ScanItemType itemTargetScan = default(Pdsmq.Api.ScanItemType);
                    Pdsmq.Api.ScanResolutionType resType = default(Pdsmq.Api.ScanResolutionType);
                    Pdsmq.Api.ScanColorModeType colorType = default(Pdsmq.Api.ScanColorModeType);
                    Pdsmq.Api.ScanPageSizeType pageSize = default(Pdsmq.Api.ScanPageSizeType);
                    // Adf is the starting value so that a paper source matching neither case is
                    // reported as a feeder scan.
                    Pdsmq.Api.ScanSourceType sourceScanned = Pdsmq.Api.ScanSourceType.Adf;
                    Pdsmq.Api.ScanMimeType fileType = default(Pdsmq.Api.ScanMimeType);
                    //Resolution considerations
                    switch (SettingsViewModel.Settings.Resolution)
                    {
                        case 75: resType = Pdsmq.Api.ScanResolutionType.Resolution75X75; break;
                        case 200: resType = Pdsmq.Api.ScanResolutionType.Resolution300X300; break;
                        case 300: resType = Pdsmq.Api.ScanResolutionType.Resolution600X600; break;
                    }
                    //Color scan considerations
                    switch (SettingsViewModel.Settings.ScanColorMode)
                    {
                        case ColorMode.Color: colorType = Pdsmq.Api.ScanColorModeType.Color; break;
                        case ColorMode.BlackAndWhite: colorType = Pdsmq.Api.ScanColorModeType.Grayscale; break;
                    }
                    //Size considerations
                    switch (SettingsViewModel.Settings.PageSize)
                    {
                        case ScanPageSize.ScanAll: pageSize = Pdsmq.Api.ScanPageSizeType.OriginalSize; break;
                        case ScanPageSize.Letter: pageSize = Pdsmq.Api.ScanPageSizeType.Letter; break;
                        case ScanPageSize.A4: pageSize = Pdsmq.Api.ScanPageSizeType.A4; break;
                        case ScanPageSize.Legal: pageSize = Pdsmq.Api.ScanPageSizeType.Legal; break;
                        case ScanPageSize.Photo: pageSize = Pdsmq.Api.ScanPageSizeType.Photo4X6; break;
                        case ScanPageSize.Photo5by7: pageSize = Pdsmq.Api.ScanPageSizeType.Photo5X7; break;
                    }
                    //Source scan considerations
                    switch (SettingsViewModel.Settings.PaperSource)
                    {
                        case InputPaperSource.AutoDocumentFeeder: sourceScanned = Pdsmq.Api.ScanSourceType.Adf; break;
                        case InputPaperSource.Flatbed: sourceScanned = Pdsmq.Api.ScanSourceType.Platen; break;
                    }
                    switch (SettingsViewModel.Settings.Content)
                    {
                        case PageContent.Photo:
                            itemTargetScan = Pdsmq.Api.ScanItemType.OneSidePhoto;
                            fileType = Pdsmq.Api.ScanMimeType.Pdf;
                            targetShortcut = Pdsmq.Api.ScanShortcutType.ScanMedia;
                            break;
                        case PageContent.Document:
                            itemTargetScan = Pdsmq.Api.ScanItemType.OneSideDocument;
                            fileType = Pdsmq.Api.ScanMimeType.Pdf;
                            targetShortcut = Pdsmq.Api.ScanShortcutType.ScanToPdf;
                            break;
                    }

                    // The page count is ScanCount at completion time, e.g. a three-page ADF scan
                    // reports 3.
                    int pageCounter = ScanCount;
                    // The completion call is started without being awaited, so only exceptions
                    // thrown while starting it reach the catch below.
                    TrackerSingleton.Instance?.PdsmqApi.ScanAcquireCompletedAsync(scanAcquireTask, scantaskResult, targetShortcut, Pdsmq.Api.ScanShortcutVarianceType.None,
                            itemTargetScan, resType, colorType, pageSize, sourceScanned, fileType, new Dictionary<string, bool>(), pageCounter);
                }
                catch (Exception e)
                {
                    _logger?.LogException("PDS track scan job exception:", e);
                }
            }
        }
        #endregion
    }
}
