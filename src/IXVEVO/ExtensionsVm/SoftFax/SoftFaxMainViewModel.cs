/*
 * Drives the soft-fax page. It builds a Session describing the user, language and printer, posts
 * it to the fax service, and binds the returned web address to NavigateUri. It also handles
 * callback URIs from that page, uploads picked or scanned files under an upload id, and saves
 * downloaded history files. _session and _softFaxService are shared by every request method;
 * Initialize must run before any service call because it creates the client, and GetSoftFaxWebUi
 * expects a session to exist. Errors become boolean modal flags, and IsAnyDialogDisplayed gates
 * every flag so the first error shown stays the only one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using HP.SoftFax;
using HPResourceInstance.Abstractions;
using Newtonsoft.Json;
using ApiException = HP.SoftFax.ApiException;
using Session = HP.SoftFax.Session;
using Token = HP.SoftFax.Token;

namespace IXVEVO.ExtensionsVm.SoftFax
{
    /// <summary>
    /// Holds the state the view binds to: NavigateUri, the busy flag, nine modal flags and the page
    /// title. It also holds the session and the service client shared by the navigation, upload and
    /// sign-in methods.
    /// </summary>
    public class SoftFaxMainViewModel : BindableBase
    {
        /// <summary>
        /// Per-file upload timeout in minutes, used only by LoadFiles; every other request resets
        /// the timeout to 30 seconds. It is static and not readonly, so one assignment affects
        /// every instance.
        /// </summary>
        private static int LoadFilesDefaultTimeoutMinutes = 1;

        private readonly IAppSettings _appSettings;
        private readonly IHPSystemUtilities _sysUtils;
        private readonly IResourceInstance _resourceInstance;
        private ILogonService _logonService;
        private IShellTitleBar _shellTitleBar;
        private DeviceDataContract _currentDevice;
        private readonly IDeviceManager _deviceManager;
        private readonly IConnectionHelper _connectionHelper;
        private readonly IHttpProvider _httpProvider;
        private readonly IHPFileSystem _fileSystem;
        /// <summary>
        /// Created once by Initialize, and only while the internet is reachable; methods that call
        /// the service assume it already exists.
        /// </summary>
        private SoftFaxSwaggerClient _softFaxService;
        private bool _waitingForData;
        private bool _showInternetConnectedError;
        private bool _showPageLimitError;
        private string _pageLimitString;
        private bool _showTimeCheckError;
        private bool _showSignInErrorModal;
        private bool _showSignInAgain;
        private bool _showErrorRecoverableModal;
        private bool _showErrorUnrecoverableModal;
        private bool _showErrorUploadingUnrecoverableModal;
        private bool _showErrorUploadingRecoverableModal;
        /// <summary>
        /// Set when the scan page is opened from the fax page.
        /// </summary>
        private bool _isExecutedFromSoftFaxPage;
        private string _navigateText;
        private string _userName;
        private string _auth;
        /// <summary>
        /// Backing field for UploadId, which LoadScanner sets before opening the scan page and
        /// LoadFiles clears once an upload with the same id ends.
        /// </summary>
        private string _uploadId;
        /// <summary>
        /// Request body reused across calls; GetSoftFaxWebUi rewrites its user, page and device
        /// fields on every call and stores the session id found in the returned address.
        /// </summary>
        private Session _session;
        private bool _isExecutedFromScanLandingPage;
        /// <summary>
        /// Files from the last scan upload, kept so an hpidlogin callback can retry the upload
        /// after sign-in.
        /// </summary>
        private List<IHPFile> _hpFiles;
        /// <summary>
        /// Address saved before each navigation attempt, so an empty result restores the current
        /// page instead of blanking it.
        /// </summary>
        private string _oldNavigateUri;

        /// <summary>
        /// Every dependency except logger is checked for null; logger may be null because every log
        /// call goes through the null-conditional operator.
        /// </summary>
        public SoftFaxMainViewModel(IDeviceManager deviceManager, IHttpProvider httpProvider, IHPFileSystem fileSystem,
                                    IAppSettings appSettings, IHPSystemUtilities sysUtil, IConnectionHelper connectionHelper,
                                    ILogHelper logger)
            : base(PageId.SoftFax, PageId.None)
        {
            if (httpProvider == null)
            {
                throw new ArgumentNullException(nameof(httpProvider));
            }
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            if (fileSystem == null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            if (sysUtil == null)
            {
                throw new ArgumentNullException(nameof(sysUtil));
            }
            if (connectionHelper == null)
            {
                throw new ArgumentNullException(nameof(connectionHelper));
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            _httpProvider = httpProvider;
            _deviceManager = deviceManager;
            _fileSystem = fileSystem;

            // If no logon service is registered yet, this instance waits for the Set event;
            // removing the handler before adding it keeps a single subscription. Until the event
            // fires, _logonService stays null: SignInUser returns false, and GetSoftFaxWebUi shows
            // the internet error.
            if (LogonServiceActive.Instance != null)
            {
                _logonService = LogonServiceActive.Instance;
            }
            else
            {
                LogonServiceActive.Set -= OnLogonServiceActiveSet;
                LogonServiceActive.Set += OnLogonServiceActiveSet;
            }

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SoftFax);
            _appSettings = appSettings;
            _sysUtils = sysUtil;
            _connectionHelper = connectionHelper;
            Logger = logger;

            // The provider is cast to IHttpClient here and in every request method, so a provider
            // that does not implement that interface throws InvalidCastException.
            if (logger != null)
            {
                ((IHttpClient)_httpProvider).Logger = logger;
            }
        }

        #region Properties

        public IShellTitleBar ShellTitleBar
        {
            get { return _shellTitleBar; }
            set
            {
                _shellTitleBar = value;
                OnPropertyChanged(nameof(ShellTitleBar));
            }
        }

        public ILogHelper Logger { get; }

        /// <summary>
        /// The explicit inequality check skips SetProperty when the same reference is assigned
        /// again.
        /// </summary>
        public DeviceDataContract CurrentDevice
        {
            get { return _currentDevice; }
            set
            {
                if (_currentDevice != value)
                {
                    SetProperty(ref _currentDevice, value, nameof(CurrentDevice));
                }
            }
        }

        /// <summary>
        /// Busy indicator, set by GetSoftFaxWebUi, GetUploadId and LoadFiles and cleared in their
        /// finally blocks or exit paths.
        /// </summary>
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value, nameof(WaitingForData)); }
        }

        /// <summary>
        /// Address of the embedded web page; assigning it makes the view navigate.
        /// </summary>
        public string NavigateUri
        {
            get { return _navigateText; }
            set { SetProperty(ref _navigateText, value, nameof(NavigateUri)); }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    SetProperty(ref _userName, value, nameof(UserName));
                }
            }
        }

        public bool ShowInternetConnectedError
        {
            get { return _showInternetConnectedError; }
            set { SetProperty(ref _showInternetConnectedError, value, nameof(ShowInternetConnectedError)); }
        }

        public bool ShowPageLimitError
        {
            get { return _showPageLimitError; }
            set { SetProperty(ref _showPageLimitError, value, nameof(ShowPageLimitError)); }
        }

        public string PageLimitString
        {
            get { return _pageLimitString; }
            set { SetProperty(ref _pageLimitString, value, nameof(PageLimitString)); }
        }

        /// <summary>
        /// Fills the page-limit message by substituting maxPages into the ErrorPageLimitMsgBody
        /// resource format; for example, 10 replaces the format's first placeholder with "10".
        /// </summary>
        private void SetPageLimitString(int maxPages)
        {
            string format = _resourceInstance.GetString("ErrorPageLimitMsgBody");
            PageLimitString = string.Format(format, maxPages);
        }

        public bool ShowTimeCheckError
        {
            get { return _showTimeCheckError; }
            set { SetProperty(ref _showTimeCheckError, value, nameof(ShowTimeCheckError)); }
        }

        public bool ShowSignInErrorModal
        {
            get { return _showSignInErrorModal; }
            set { SetProperty(ref _showSignInErrorModal, value, nameof(ShowSignInErrorModal)); }
        }

        public bool ShowSignInAgain
        {
            get { return _showSignInAgain; }
            set { SetProperty(ref _showSignInAgain, value, nameof(ShowSignInAgain)); }
        }

        public bool ShowErrorUnrecoverableModal
        {
            get { return _showErrorUnrecoverableModal; }
            set { SetProperty(ref _showErrorUnrecoverableModal, value, nameof(ShowErrorUnrecoverableModal)); }
        }

        public bool ShowErrorRecoverableModal
        {
            get { return _showErrorRecoverableModal; }
            set { SetProperty(ref _showErrorRecoverableModal, value, nameof(ShowErrorRecoverableModal)); }
        }

        public bool ShowErrorUploadingUnrecoverableModal
        {
            get { return _showErrorUploadingUnrecoverableModal; }
            set { SetProperty(ref _showErrorUploadingUnrecoverableModal, value, nameof(ShowErrorUploadingUnrecoverableModal)); }
        }

        public bool ShowErrorUploadingRecoverableModal
        {
            get { return _showErrorUploadingRecoverableModal; }
            set { SetProperty(ref _showErrorUploadingRecoverableModal, value, nameof(ShowErrorUploadingRecoverableModal)); }
        }

        /// <summary>
        /// Passed unchanged as the navigation argument when the scan page is opened.
        /// </summary>
        public object ShellExtensionCommandEventArgs { get; set; }

        /// <summary>
        /// When set, this device takes precedence over CurrentDevice when the session's device info
        /// is filled.
        /// </summary>
        public IDeviceVm CurrentDeviceVm { get; set; }

        public string UploadId
        {
            get { return _uploadId; }
            set { SetProperty(ref _uploadId, value, nameof(UploadId)); }
        }

        public bool IsExecutedFromSoftFaxPage
        {
            get { return _isExecutedFromSoftFaxPage; }
            set { SetProperty(ref _isExecutedFromSoftFaxPage, value, nameof(IsExecutedFromSoftFaxPage)); }
        }

        public bool IsExecutedFromScanLandingPage
        {
            get { return _isExecutedFromScanLandingPage; }
            set { SetProperty(ref _isExecutedFromScanLandingPage, value, nameof(IsExecutedFromScanLandingPage)); }
        }

        public string Title { get; set; }

        #endregion

        /// <summary>
        /// Deletes every file directly inside the ".hpscan" folder of local storage; subfolders are
        /// left alone. Any exception is swallowed, so the first failed delete silently stops the
        /// remaining deletions.
        /// </summary>
        public async Task CleanUpTempFiles()
        {
            IHPFolder localFolder = await _fileSystem?.GetLocalStorageFolderAsync();
            try
            {
                if (localFolder != null)
                {
                    IHPFolder scanFolder = await localFolder.GetFolderAsync(".hpscan", default(CancellationToken));
                    if (scanFolder != null)
                    {
                        IList<IHPFile> files = await scanFolder.GetFilesAsync(default(CancellationToken));
                        if (files != null && files.Count > 0)
                        {
                            foreach (IHPFile file in files)
                            {
                                await file.DeleteAsync(default(CancellationToken));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true for any URI whose scheme starts with "hpsmart" (case-insensitive) and whose
        /// host is exactly "softfax" and that carries a non-blank action, even an unrecognized
        /// action. It returns false for other URIs, an unparsable query or a missing action.
        /// </summary>
        public bool ProcessSoftFaxCallback(Uri uri)
        {
            Logger?.LogEnter($"uri={uri}");
            bool handled = false;

            if (uri.Scheme.StartsWith("hpsmart", StringComparison.OrdinalIgnoreCase) && uri.Host == "softfax")
            {
                Dictionary<string, string> query = _httpProvider.ParseUriQuery(uri);

                if (query == null)
                {
                    Logger?.LogError($"Failed to parse response {uri}");
                }
                else if (query.ContainsKey("action") && !string.IsNullOrWhiteSpace(query["action"]))
                {
                    // Lowercased, so "GoBack" and "goback" take the same case.
                    string action = query["action"].ToLowerInvariant();
                    switch (action)
                    {
                        case "gobacksmarthome":
                        case "goback":
                        case "closewv":
                            _shellTitleBar.GoHome();
                            break;

                        // Refreshes the token and reuses the existing session, since
                        // CreateSession(false) returns it when non-null. Initialize then reapplies
                        // the title bar and clears the flags. The work is queued on the UI thread,
                        // and this method returns before it completes.
                        case "sessionexpired":
                            AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                            {
                                await _logonService.RefreshToken(true, false, null);
                                _session = CreateSession(false);
                                Initialize();
                            }).ConfigureAwait(false);
                            break;

                        // After a successful sign-in, a scan-started flow retries the upload of
                        // the kept files; otherwise the home page is reloaded. A failed sign-in
                        // shows the generic sign-in modal only if SignInUser set no modal of its
                        // own.
                        case "hpidlogin":
                            AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                            {
                                if (await SignInUser())
                                {
                                    if (IsExecutedFromScanLandingPage)
                                    {
                                        if (_hpFiles != null)
                                        {
                                            await GetUploadIdOrCreateSessionAndLoadFiles(_hpFiles);
                                        }
                                    }
                                    else
                                    {
                                        await Startup(false);
                                    }
                                }
                                else if (!IsAnyDialogDisplayed())
                                {
                                    ShowSignInErrorModal = true;
                                }
                            }).ConfigureAwait(false);
                            break;

                        // The upload starts only after the file picker returns. LoadFiles then
                        // runs in a ContinueWith continuation, which may have no synchronization
                        // context; that is why LoadFiles checks SynchronizationContext.Current
                        // before touching WaitingForData.
                        case "files":
                        case "photos":
                            if (query.ContainsKey("upload_id") && !string.IsNullOrWhiteSpace(query["upload_id"]))
                            {
                                string uploadId = query["upload_id"];
                                AddImages().ContinueWith(prevTask => LoadFiles(uploadId, prevTask.Result, false)).ConfigureAwait(false);
                            }
                            break;

                        // Stores the upload id and opens the scan page; scanned files come back
                        // later through UploadFilesFromScan.
                        case "camera":
                        case "scanner":
                            if (query.ContainsKey("upload_id") && !string.IsNullOrWhiteSpace(query["upload_id"]))
                            {
                                LoadScanner(query["upload_id"]);
                            }
                            break;

                        // content_url arrives percent-encoded and is decoded before parsing, so
                        // %2F becomes "/". "FaxHistory" is only the suggested name in the save
                        // dialog.
                        case "download":
                            if (query.ContainsKey("content_url") && !string.IsNullOrWhiteSpace(query["content_url"]))
                            {
                                string contentUrl = query["content_url"];
                                DownloadFile(new Uri(Uri.UnescapeDataString(contentUrl)), "FaxHistory").ConfigureAwait(false);
                            }
                            break;
                    }

                    // Set for every non-blank action, including unrecognized ones, so the caller
                    // treats them as consumed.
                    handled = true;
                }
                else
                {
                    Logger?.LogError("No action found");
                    handled = false;
                }
            }

            Logger?.LogExit($"ret {handled}");
            return handled;
        }

        /// <summary>
        /// Uploads the files one at a time, each from its own stream with the one-minute timeout,
        /// then asks the service for a web page bound to the upload id and navigates there. The
        /// first failing file stops the rest, and its exception is mapped to a modal below. An
        /// empty list does nothing but still runs the finally block; a null list makes Any throw,
        /// which lands in the general catch.
        /// </summary>
        public async Task LoadFiles(string id, List<IHPFile> files, bool history = false)
        {
            Logger?.LogEnter($"id={id} fileCount={files?.Count}");
            try
            {
                if (files.Any())
                {
                    // When a synchronization context is present, the flag is set directly;
                    // otherwise it is marshaled to the UI thread.
                    if (SynchronizationContext.Current != null)
                    {
                        WaitingForData = true;
                    }
                    else
                    {
                        await AsyncUiContext.Default.ExecuteOnUiThread(() => { WaitingForData = true; });
                    }

                    for (int i = 0; i < files.Count; i++)
                    {
                        Logger?.LogInfo(LogLevel.Info, "sending file:" + files[i].Name);

                        using (Stream inStream = await files[i].OpenAsync(JStorageFileAccess.Read, default(CancellationToken)))
                        {
                            FileParameter fileParameter = new FileParameter(inStream, files[i].Name) { MimeType = GetMimeType(files[i].Name) };
                            // The timeout is applied to both the service client and the shared
                            // provider, so it remains in effect until GetSoftFaxWebUi or
                            // InitializeService sets 30 seconds again.
                            _softFaxService.Timeout = TimeSpan.FromMinutes(LoadFilesDefaultTimeoutMinutes);
                            ((IHttpClient)_httpProvider).Timeout = _softFaxService.Timeout;

                            try
                            {
                                await _softFaxService.StartUploadUsingPOSTAsync(_logonService.GetToken(), id, fileParameter);
                            }
                            catch (Exception ex)
                            {
                                // Rethrown so the outer handlers choose the modal from the status
                                // code.
                                Logger?.LogException("", ex);
                                throw;
                            }
                        }
                    }

                    // On success, IsExecutedFromScanLandingPage is cleared, so a later hpidlogin
                    // callback reloads the home page instead of uploading the kept files again.
                    await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                    {
                        _oldNavigateUri = NavigateUri;
                        Uri webUi = await GetSoftFaxWebUi(id, false);
                        if (webUi != null)
                        {
                            NavigateUri = webUi.AbsoluteUri.ToString();
                            IsExecutedFromScanLandingPage = false;
                        }

                        if (string.IsNullOrWhiteSpace(NavigateUri))
                        {
                            if (!string.IsNullOrWhiteSpace(_oldNavigateUri))
                            {
                                NavigateUri = _oldNavigateUri;
                            }
                            else if (!IsAnyDialogDisplayed())
                            {
                                ShowErrorUnrecoverableModal = true;
                            }
                        }
                    });
                }
            }
            catch (ApiException ex)
            {
                Logger?.LogException($"caught ApiException statuscode:{ex.StatusCode}", ex);

                // 400 ends the upload with no modal. 401 and 403 try sign-in and show the
                // sign-in-again modal only if that fails and nothing else is shown. 500 is treated
                // as recoverable, and every other code as unrecoverable.
                switch (ex.StatusCode)
                {
                    case 400:
                        break;

                    case 401:
                    case 403:
                        if (!await SignInUser() && !IsAnyDialogDisplayed())
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowSignInAgain = true; });
                        }
                        break;

                    case 500:
                        if (!IsAnyDialogDisplayed())
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorUploadingRecoverableModal = true; });
                        }
                        break;

                    default:
                        if (!IsAnyDialogDisplayed())
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorUploadingUnrecoverableModal = true; });
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger?.LogException("caught exception ", ex);
                if (!IsAnyDialogDisplayed())
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorUploadingUnrecoverableModal = true; });
                }
            }
            finally
            {
                if (SynchronizationContext.Current != null)
                {
                    WaitingForData = false;
                }
                else
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(() => { WaitingForData = false; });
                }

                // UploadId is cleared only when it still equals this upload's id, so a different
                // id stored meanwhile by LoadScanner survives.
                if (id == UploadId)
                {
                    UploadId = null;
                }
            }

            Logger?.LogExit("");
        }

        /// <summary>
        /// Records the id that scanned files will be uploaded under, then leaves for the scan page.
        /// </summary>
        public void LoadScanner(string id)
        {
            Logger?.LogEnter("id:" + id);
            UploadId = id;
            AddImagesFromScanner();
            Logger?.LogExit("");
        }

        /// <summary>
        /// When online, makes sure a session and service client exist, requests the home or history
        /// page, updates the cookie banner for that address and navigates there. An empty result
        /// keeps the previous page, or shows the unrecoverable modal if there was none. When
        /// offline, only the internet error flag is set.
        /// </summary>
        public async Task Startup(bool isHistory = false)
        {
            Logger?.LogEnter($"isHistory:{isHistory}");
            ShowPageLimitError = false;

            if (_connectionHelper.IsInternetAvailable(""))
            {
                ShowInternetConnectedError = false;

                // Only the first call, or the first call after ClearSession, refreshes the token,
                // builds the session and runs Initialize; later calls reuse them.
                if (_session == null)
                {
                    await _logonService.RefreshToken(false, false, null);
                    _session = CreateSession(false);
                    Initialize();
                }

                _oldNavigateUri = NavigateUri;
                Uri webUi = await GetSoftFaxWebUi(null, isHistory);
                string uriString = webUi?.ToString();

                if (!string.IsNullOrEmpty(uriString))
                {
                    await IXVEVO.CoreVm.Utilities.CheckAndUpdateCookieBanner(uriString, _sysUtils, _appSettings, Logger);
                }

                // Assigned even when null, then restored from _oldNavigateUri below if it came
                // back empty.
                NavigateUri = uriString;

                if (string.IsNullOrWhiteSpace(NavigateUri))
                {
                    if (!string.IsNullOrWhiteSpace(_oldNavigateUri))
                    {
                        NavigateUri = _oldNavigateUri;
                    }
                    else if (!IsAnyDialogDisplayed())
                    {
                        ShowErrorUnrecoverableModal = true;
                    }
                }
            }
            else
            {
                ShowInternetConnectedError = true;
            }

            Logger?.LogExit("");
        }

        /// <summary>
        /// Returns the existing session unless it is null or newSession is true; a fresh session
        /// starts with an empty Device_info.
        /// </summary>
        public Session CreateSession(bool newSession = false)
        {
            if (_session == null || newSession)
            {
                _session = new Session();
                _session.Device_info = new Device_info();
            }
            return _session;
        }

        /// <summary>
        /// The next Startup or GetUploadId rebuilds the session and runs Initialize again.
        /// </summary>
        public void ClearSession()
        {
            _session = null;
        }

        /// <summary>
        /// Clears exactly the nine flags that IsAnyDialogDisplayed checks, so afterwards no error
        /// path is blocked.
        /// </summary>
        public void ResetFlags()
        {
            ShowSignInErrorModal = false;
            ShowTimeCheckError = false;
            ShowInternetConnectedError = false;
            ShowPageLimitError = false;
            ShowSignInAgain = false;
            ShowErrorRecoverableModal = false;
            ShowErrorUnrecoverableModal = false;
            ShowErrorUploadingRecoverableModal = false;
            ShowErrorUploadingUnrecoverableModal = false;
        }

        /// <summary>
        /// Clears every modal, waits 100 ms and reloads the home page. Startup checks connectivity
        /// again, so the internet error returns if the device is still offline.
        /// </summary>
        public async Task RetryHandler()
        {
            ResetFlags();
            await Task.Delay(100);
            await Startup(false);
        }

        /// <summary>
        /// The page is reloaded only if sign-in raised no new modal; a successful sign-in raises
        /// none.
        /// </summary>
        public async Task RetrySignInHandler()
        {
            ResetFlags();
            await SignInUser();
            if (!IsAnyDialogDisplayed())
            {
                await Startup(false);
            }
        }

        public void GoBackHandler()
        {
            ResetFlags();
            _shellTitleBar.GoBack();
        }

        /// <summary>
        /// The result of the token refresh is taken as the signed-in state.
        /// </summary>
        public async Task<bool> FirstTimeCheckUserSignedIn()
        {
            return await _logonService.RefreshToken(false, false, null);
        }

        /// <summary>
        /// Marks the flow as scan-started and keeps the files for a retry after sign-in. When the
        /// token cannot be refreshed, the session is dropped and the home page is loaded without
        /// user details instead of uploading.
        /// </summary>
        public async Task UploadFilesFromScan(List<IHPFile> files)
        {
            Logger?.LogEnter($"filesCount={files?.Count}");
            IsExecutedFromScanLandingPage = true;
            _hpFiles = files;

            if (await _logonService.RefreshToken(false, false, null))
            {
                await GetUploadIdOrCreateSessionAndLoadFiles(files);
            }
            else
            {
                ClearSession();
                await Startup(false);
            }

            Logger?.LogExit("");
        }

        /// <summary>
        /// Loops until an upload id arrives or a modal appears. Being offline, or a 403 from
        /// GetUploadId (surfaced as InvalidOperationException), counts as a miss. The first miss
        /// opens the fax web page to create a web session, and each miss waits 10 seconds before
        /// retrying. For example, a 403 followed by success gives count 1, opens the page, waits 10
        /// s, gets the id on the second pass and uploads.
        /// </summary>
        public async Task GetUploadIdOrCreateSessionAndLoadFiles(List<IHPFile> files)
        {
            bool noSession = false;
            string uploadId = null;
            int count = 0;

            while (string.IsNullOrWhiteSpace(uploadId))
            {
                if (_connectionHelper.IsInternetAvailable(""))
                {
                    // A visible modal ends the loop at once, which also stops retries after
                    // GetUploadId has shown an error.
                    if (!IsAnyDialogDisplayed())
                    {
                        try
                        {
                            uploadId = await GetUploadId();
                        }
                        catch (InvalidOperationException)
                        {
                            noSession = true;
                            count++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    noSession = true;
                    count++;
                }

                if (noSession)
                {
                    _oldNavigateUri = NavigateUri;
                    // Only the first miss requests the web page; later misses just wait. If that
                    // page cannot be obtained, the loop stops with the unrecoverable modal.
                    if (count == 1)
                    {
                        Uri webUi = await GetSoftFaxWebUi(null, false);
                        NavigateUri = webUi?.ToString();
                        if (string.IsNullOrWhiteSpace(NavigateUri))
                        {
                            if (!IsAnyDialogDisplayed())
                            {
                                ShowErrorUnrecoverableModal = true;
                            }
                            break;
                        }
                    }

                    await Task.Delay(10000);
                    noSession = false;
                }
            }

            // Without an id, the uploading error is shown only when no other modal already
            // explains the failure.
            if (!string.IsNullOrWhiteSpace(uploadId))
            {
                await LoadFiles(uploadId, files, false);
            }
            else if (!IsAnyDialogDisplayed())
            {
                await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorUploadingUnrecoverableModal = true; });
            }
        }

        /// <summary>
        /// Sets the page title and hides navigation, so ShellTitleBar must be assigned first. It
        /// clears the busy flag and all modals, then creates the service client once if online. The
        /// base URL is the configured session URL with "v1" appended directly, with no separator
        /// added.
        /// </summary>
        public void Initialize()
        {
            Logger?.LogEnter("");
            Title = _resourceInstance.GetString("SoftFaxExtDisplayNameId");
            ShellTitleBar.SetTitleBarElements(Title, PageId.SoftFax, false, false, null, false, false, false, false);
            ShellTitleBar.HideNavigation(true);
            WaitingForData = false;
            ResetFlags();

            if (_softFaxService == null)
            {
                if (_connectionHelper.IsInternetAvailable(""))
                {
                    _softFaxService = new SoftFaxSwaggerClient(_httpProvider);
                    _softFaxService.BaseUrl = CommonConventionsPerServer.Singleton.SOFTFAX_SESSION_URL + "v1";
                    // Passing null makes InitializeService use the BaseUrl just set.
                    InitializeService(null);
                }
                else
                {
                    ShowInternetConnectedError = false;
                }
            }

            Logger?.LogExit("");
        }

        /// <summary>
        /// Every error path checks this before raising a flag, so the first modal shown stays the
        /// only one until ResetFlags.
        /// </summary>
        public bool IsAnyDialogDisplayed()
        {
            return ShowSignInErrorModal || ShowTimeCheckError || ShowInternetConnectedError || ShowPageLimitError ||
                   ShowSignInAgain || ShowErrorRecoverableModal || ShowErrorUnrecoverableModal ||
                   ShowErrorUploadingRecoverableModal || ShowErrorUploadingUnrecoverableModal;
        }

        /// <summary>
        /// Clears the busy flag only.
        /// </summary>
        private void FirstTimeInit()
        {
            WaitingForData = false;
        }

        /// <summary>
        /// Fills the shared session and posts it. On 201, the Location header becomes the returned
        /// address, with upload_id appended when missing and session_id copied into the session.
        /// Any other status, a missing header, an exception, no logon service or no internet
        /// returns null. It relies on _session and _softFaxService being set; a null one throws
        /// inside the try and ends in the general catch, which returns null.
        /// </summary>
        private async Task<Uri> GetSoftFaxWebUi(string id, bool history = false)
        {
            Logger?.LogEnter("");
            WaitingForData = true;
            Uri uri = null;

            if (_logonService != null && _connectionHelper.IsInternetAvailable(""))
            {
                bool isSignedIn = await _logonService.RefreshToken(false, false, null);
                try
                {
                    SystemInfo systemInfo = new SystemInfo();
                    string language = ((SystemInfo_Base)systemInfo).GetCurrentLanguage();
                    // Region is uppercased and joined to the language, so "en" and "us" give
                    // "en-US".
                    string region = systemInfo.GetCurrentRegion().ToUpper();
                    _session.Smart_app_lang_country_code = language + "-" + region;

                    if (history)
                    {
                        _session.Page_name = SessionPage_name.History;
                    }
                    else
                    {
                        _session.Page_name = SessionPage_name.Home;
                    }

                    // A signed-out user sends empty strings instead of null, so every user field
                    // is still present in the request.
                    if (isSignedIn)
                    {
                        _session.Smart_token = _logonService.AccessCode;
                        _session.Email_id = _logonService.EmailAddress;
                        _session.First_name = _logonService.GivenName;
                        _session.Last_name = _logonService.FamilyName;
                    }
                    else
                    {
                        _session.Smart_token = string.Empty;
                        _session.Email_id = string.Empty;
                        _session.First_name = string.Empty;
                        _session.Last_name = string.Empty;
                    }

                    if (_session.Device_info == null)
                    {
                        _session.Device_info = new Device_info();
                    }

                    // Device info is filled only for a local printer with a product number; remote
                    // printers are skipped. If CurrentDeviceVm exists but fails these checks,
                    // CurrentDevice is not consulted.
                    if (CurrentDeviceVm != null)
                    {
                        if (!string.IsNullOrWhiteSpace(CurrentDeviceVm.DeviceModel.ProductNumber) &&
                            !CurrentDeviceVm.DeviceModel.IsRemotePrinter &&
                            !CurrentDeviceVm.DeviceModel.IsRemoteOnly)
                        {
                            _session.Device_info.Product_number = CurrentDeviceVm.DeviceModel.ProductNumber;
                            _session.Device_info.Status = CurrentDeviceVm.IsOnline ? Device_infoStatus.Online : Device_infoStatus.Offline;
                            _session.Device_info.Capabilities = 2;
                        }
                    }
                    else if (CurrentDevice != null &&
                             !string.IsNullOrWhiteSpace(CurrentDevice.ProductNumber) &&
                             !CurrentDevice.IsRemotePrinter &&
                             !CurrentDevice.IsRemoteOnly)
                    {
                        _session.Device_info.Product_number = CurrentDevice.ProductNumber;
                        _session.Device_info.Status = CurrentDevice.IsOnline ? Device_infoStatus.Online : Device_infoStatus.Offline;
                        _session.Device_info.Capabilities = 2;
                    }

                    // Without a product number, the whole device block is removed from the
                    // request, including one left over from an earlier call.
                    if (string.IsNullOrWhiteSpace(_session.Device_info?.Product_number))
                    {
                        _session.Device_info = null;
                    }

                    _session.Callback_schema = CommonConventionsPerServer.Singleton.SOFTFAX_REDIRECT_URL;
                    // Null for plain home or history pages; set when the page must show an upload.
                    _session.Upload_id = id;

                    ((IHttpClient)_httpProvider).Timeout = TimeSpan.FromSeconds(30);
                    _softFaxService.Timeout = ((IHttpClient)_httpProvider).Timeout;

                    var response = await _softFaxService.CreateSessionUsingPOSTAsync(_session);
                    if (response.StatusCode == 201)
                    {
                        string location = response.FindKeyFromHeaderIgnoreCase("Location");
                        if (!string.IsNullOrEmpty(location))
                        {
                            uri = new Uri(location);
                            // For example, a Location ending in "?x=1" with id "abc" becomes
                            // "...?x=1&upload_id=abc", and one with no query gets
                            // "?upload_id=abc". The check searches the whole string, so
                            // "upload_id" anywhere skips the append.
                            if (id != null && !location.Contains("upload_id"))
                            {
                                string separator = string.IsNullOrEmpty(uri.Query) ? "?" : "&";
                                uri = new Uri($"{uri}{separator}upload_id={id}");
                            }

                            // The parsed session_id is stored in the session, so later session
                            // requests carry it.
                            if (uri.Query.Contains("session_id="))
                            {
                                Dictionary<string, string> query = _httpProvider.ParseUriQuery(uri);
                                if (query.ContainsKey("session_id") && !string.IsNullOrWhiteSpace(query["session_id"]))
                                {
                                    _session.Session_id = query["session_id"];
                                }
                            }

                            // Returning from inside try still runs the finally block, which clears
                            // the busy flag and logs the address.
                            return uri;
                        }
                    }
                }
                catch (ApiException ex)
                {
                    Logger?.LogException($"caught ApiException statuscode:{ex.StatusCode}", ex);

                    // After these cases, execution falls through to the end of the method, which
                    // returns null.
                    switch (ex.StatusCode)
                    {
                        case 401:
                        case 403:
                            if (!await SignInUser())
                            {
                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    if (!IsAnyDialogDisplayed())
                                    {
                                        ShowSignInAgain = true;
                                    }
                                });
                            }
                            break;

                        case 500:
                            if (!IsAnyDialogDisplayed())
                            {
                                ShowErrorRecoverableModal = true;
                            }
                            break;

                        default:
                            if (!IsAnyDialogDisplayed())
                            {
                                ShowErrorUnrecoverableModal = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions return null without a modal; callers then show their own
                    // modal or restore the previous page.
                    Logger?.LogException("caught exception", ex);
                    return null;
                }
                finally
                {
                    WaitingForData = false;
                    Logger?.LogExit($"uri:{uri}");
                }
            }
            else
            {
                ShowInternetConnectedError = true;
            }

            WaitingForData = false;
            Logger?.LogExit("");
            return null;
        }

        /// <summary>
        /// Prepares the client's protocol handling for baseUri, or for the client's BaseUrl when
        /// null, and sets 30-second timeouts on both the client and the provider.
        /// </summary>
        private void InitializeService(string baseUri)
        {
            Logger?.LogEnter("baseUri passed in:" + baseUri);
            _softFaxService.Client.InitializeProtocolCapability(new Uri(baseUri ?? _softFaxService.BaseUrl), true);
            ((IHttpClient)_httpProvider).Timeout = TimeSpan.FromSeconds(30);
            _softFaxService.Timeout = ((IHttpClient)_httpProvider).Timeout;
            Logger?.LogExit("baseUri:" + _softFaxService.BaseUrl + " Timeout:30sec");
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself before taking the now-registered logon service.
        /// </summary>
        private void OnLogonServiceActiveSet(object sender, EventArgs args)
        {
            LogonServiceActive.Set -= OnLogonServiceActiveSet;
            _logonService = LogonServiceActive.Instance;
        }

        /// <summary>
        /// Returns false with no modal when there is no logon service or the user is not already
        /// logged in, so no interactive sign-in starts from here. Otherwise it signs in and, on
        /// failure, raises one modal by cause in this order: cancelled by the user, no internet
        /// (checked through the device manager's discovery helper), time check error, then a
        /// generic error.
        /// </summary>
        public async Task<bool> SignInUser()
        {
            Logger?.LogEnter("SignInUser");

            if (_logonService == null)
            {
                Logger?.LogExit("LogonService is still null");
                return false;
            }

            if (!await _logonService.IsUserLoggedIn())
            {
                Logger?.LogError("!!SigninUser turned off !! for Fall20, feature should be hidden or go to UserOnboarding ");
                return false;
            }

            // The progress callback passed to the logon service does nothing.
            bool signedIn = await _logonService.SignInUser(_ => { }, false);

            if (!signedIn)
            {
                if (_logonService.LoginCancelled)
                {
                    Logger?.LogError("Login Cancelled by user");
                    if (!IsAnyDialogDisplayed())
                    {
                        ShowSignInAgain = true;
                    }
                }
                else if (!_deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable(""))
                {
                    Logger?.LogError("No Internet");
                    if (!IsAnyDialogDisplayed())
                    {
                        ShowInternetConnectedError = true;
                    }
                }
                else if (_logonService.TimeCheckError)
                {
                    Logger?.LogError("Time check error");
                    if (!IsAnyDialogDisplayed())
                    {
                        ShowTimeCheckError = true;
                    }
                }
                else
                {
                    Logger?.LogError("Some other error ");
                    if (!IsAnyDialogDisplayed())
                    {
                        ShowSignInErrorModal = true;
                    }
                }
            }

            Logger?.LogExit("SignInUser");
            return signedIn;
        }

        /// <summary>
        /// Opens a multi-select picker limited to pdf, jpg, jpeg and png files.
        /// </summary>
        private async Task<List<IHPFile>> AddImages()
        {
            return await _fileSystem.CreateFilePicker("").PickOpen(true, new[] { "pdf", "jpg", "jpeg", "png" }.ToList(), FilePickerLocation.Default);
        }

        /// <summary>
        /// Opens the scan page with the stored command arguments; scanned files return through
        /// UploadFilesFromScan.
        /// </summary>
        private void AddImagesFromScanner()
        {
            Logger?.LogEnter("");
            IsExecutedFromSoftFaxPage = true;
            object args = ShellExtensionCommandEventArgs;
            _shellTitleBar.NavigateTo(PageId.ScanStart, args);
            Logger?.LogExit("");
        }

        /// <summary>
        /// Downloads the whole response into memory, then asks the user where to save it as a pdf
        /// in Documents and writes the bytes. A dismissed save dialog writes nothing. Failed
        /// responses are ignored, and exceptions, cancellation included, are only logged.
        /// </summary>
        private async Task DownloadFile(Uri location, string name)
        {
            Logger?.LogEnter("");

            if (!string.IsNullOrEmpty(location.AbsolutePath))
            {
                try
                {
                    _httpProvider.InitializeProtocolCapability(location, true);
                    using (IHttpResponseMessage response = await ((IHttpClient)_httpProvider).GetAsync(location, CancellationToken.None, default(TimeSpan)))
                    {
                        if (response != null && response.IsSuccessStatusCode && response.Content != null)
                        {
                            byte[] content = await response.Content.ReadAsByteArrayAsync();
                            IHPPicker picker = _fileSystem.CreateFilePicker("");

                            // Used only when no name is passed; the callback passes "FaxHistory".
                            if (string.IsNullOrEmpty(name))
                            {
                                name = "FaxHistory.pdf";
                            }

                            IHPFile saveFile = await picker.PickSave(name, new[] { "pdf" }.ToList(), FilePickerLocation.Documents);
                            if (saveFile != null)
                            {
                                using (Stream saveFileStream = await saveFile.OpenAsync(JStorageFileAccess.ReadWrite, default(CancellationToken)))
                                {
                                    await saveFileStream.WriteAsync(content, 0, content.Length);
                                    saveFileStream.Flush();
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    Logger?.LogException("", ex);
                }
                catch (Exception ex)
                {
                    Logger?.LogException("", ex);
                }
            }

            Logger?.LogExit("");
        }

        /// <summary>
        /// Takes the text from the last dot and lowercases it, so "Scan.JPG" gives ".jpg" and
        /// "image/jpeg", while "a.tar.gz" gives ".gz" and the octet-stream fallback. The index must
        /// be above zero, so a name with no dot, or a name whose only dot is its first character
        /// such as ".pdf", also falls back.
        /// </summary>
        private string GetMimeType(string filename)
        {
            int extensionIndex = filename.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
            if (extensionIndex > 0)
            {
                string extension = filename.Substring(extensionIndex).ToLower();
                switch (extension)
                {
                    case ".jpg":
                    case ".jpeg":
                        return "image/jpeg";
                    case ".pdf":
                        return "application/pdf";
                    case ".png":
                        return "image/png";
                    case ".bmp":
                        return "image/bmp";
                    case ".doc":
                        return "application/msword";
                    case ".docx":
                        return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    case ".txt":
                        return "text/plain";
                    case ".tiff":
                    case ".tif":
                        return "image/tiff";
                }
            }
            return "application/octet-stream";
        }

        /// <summary>
        /// Makes sure a session and client exist, refreshes the token and posts it to obtain an
        /// upload id, which is read from the result on 201. A 403 is turned into
        /// InvalidOperationException("NoSession") for the caller's retry loop; every other failure
        /// may raise a modal and returns null.
        /// </summary>
        private async Task<string> GetUploadId()
        {
            Logger?.LogEnter("GetUploadId");
            string uploadId = null;

            if (_connectionHelper.IsInternetAvailable(""))
            {
                ShowInternetConnectedError = false;

                if (_session == null)
                {
                    if (_logonService != null)
                    {
                        await _logonService.RefreshToken(false, false, null);
                    }
                    _session = CreateSession(false);
                    Initialize();
                }

                WaitingForData = true;

                if (_logonService != null)
                {
                    if (await _logonService.RefreshToken(false, false, null))
                    {
                        try
                        {
                            // Builds the Token request body by deserializing a JSON literal that
                            // holds the access code under smart_token.
                            string tokenJson = "{\"smart_token\" : \"" + _logonService.AccessCode + "\"}";
                            var response = await _softFaxService.CreateUploadIdUsingPOSTAsync(JsonConvert.DeserializeObject<Token>(tokenJson));
                            if (response.StatusCode == 201)
                            {
                                uploadId = response.Result.Upload_id;
                            }
                        }
                        catch (ApiException ex)
                        {
                            Logger?.LogException($"caught ApiException statuscode:{ex.StatusCode}", ex);

                            switch (ex.StatusCode)
                            {
                                case 401:
                                    if (!await SignInUser() && !IsAnyDialogDisplayed())
                                    {
                                        await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowSignInAgain = true; });
                                    }
                                    break;

                                case 403:
                                    throw new InvalidOperationException("NoSession");

                                case 500:
                                    if (!IsAnyDialogDisplayed())
                                    {
                                        await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorRecoverableModal = true; });
                                    }
                                    break;

                                default:
                                    if (!IsAnyDialogDisplayed())
                                    {
                                        await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowErrorUnrecoverableModal = true; });
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger?.LogException("caught exception", ex);
                            uploadId = null;
                        }
                        finally
                        {
                            // Runs even when the 403 case throws, so the busy flag never stays set
                            // by this block.
                            WaitingForData = false;
                        }
                    }
                    else
                    {
                        // When no token can be refreshed, sign-in is attempted on the UI thread,
                        // and the sign-in-again modal is raised if it fails; null is returned
                        // either way.
                        Logger?.LogError("no login");
                        if (!IsAnyDialogDisplayed())
                        {
                            await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                            {
                                if (!await SignInUser())
                                {
                                    ShowSignInAgain = true;
                                }
                            });
                        }
                    }
                }

                WaitingForData = false;
            }
            else
            {
                // When offline, no request is made; the internet error is raised on the UI thread
                // unless another modal is shown.
                if (!IsAnyDialogDisplayed())
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(() => { ShowInternetConnectedError = true; });
                }
                uploadId = null;
            }

            Logger?.LogExit("ret:" + uploadId);
            return uploadId;
        }
    }
}
