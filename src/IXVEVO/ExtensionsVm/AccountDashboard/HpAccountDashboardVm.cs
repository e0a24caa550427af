using System;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.Abstractions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Definitions;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.WebView;
using IXVEVO.ExtensionsVm.Conventions;


namespace IXVEVO.ExtensionsVm.AccountDashboard
{
    /// <summary>
    /// Drives the account dashboard page: shows the dashboard URL in a web view, or a modal error
    /// dialog when there is no internet. Only one dialog is active at a time, and ActiveModalDlg
    /// being None means no dialog is showing.
    /// </summary>
    public class HpAccountDashboardVm : BindableBase
    {
        private int _errorRetriesAvailable;
        /// <summary>
        /// Default number of retries granted when a retryable dialog opens with the counter at
        /// zero.
        /// </summary>
        private int DEF_RETRIES = 2;


        #region LOGGING MEMBER 

        public ILogHelper Logger { get; set; }

        #endregion LOGGING MEMBER

        #region CONSTRUCTORS AND INIT

        public HpAccountDashboardVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager)
                : base(PageId.AccountDashboard, PageId.None)
        {
            Logger = logHelper;
            _devSettings = devSettings;
            _deviceManager = deviceManager;
        }

        /// <summary>
        /// Returns true only when no error dialog is active at the end, meaning the dashboard URL
        /// was set. Without internet, or without a discovery service, it opens the retry dialog and
        /// returns false.
        /// </summary>
        public async Task<Boolean> Init(IShellTitleBar shellTitleBar, IResourceInstance resourceInstance, IDeviceVm deviceVm)
        {
            Logger?.LogEnter();

            // Starts blank with the spinner on so nothing stale shows before the URL is set.
            JWebPageUri = "about:blank";
            WaitingForData = true;

            ActiveModalDlg = ErrorModalDlg.None;
            // The counter is reset before any dialog can open, so the first NoInternetRetry starts
            // with the full default.
            _errorRetriesAvailable = DEF_RETRIES;

            _deviceVm = deviceVm;
            _shellTitleBar = shellTitleBar;
            _resourceInstance = resourceInstance;
           
            // get name of currently selected printer
            if ( null != _deviceVm )
            {
                CurrentDevice = _deviceVm.DeviceModel;
            }

            // update title bar
            var titleText = GetLocalizedString("AccountDashboardExtDisplayNameId");
            _shellTitleBar?.SetTitleBarElements(titleText, PageId.AccountDashboard);

            // check for internet
            if (_deviceManager?.DeviceDiscoveryService != null && _deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable()) // using default namespace as we do not want to check device network
            {
                await Startup();
            }
            else
            {
                ActivateModalDlg(ErrorModalDlg.NoInternetRetry);
            }

            Logger?.LogExit();
            // Startup clears any dialog, so this is false only when the no-internet dialog was
            // opened.
            return ActiveModalDlg == ErrorModalDlg.None;
        }
        #endregion CONSTRUCTORS AND INIT

        private readonly IDeviceManager _deviceManager;
        private readonly IDeveloperSettings _devSettings;
        private readonly IHPFileSystem _fileSystem;
        private readonly IAppSettings _appSettings;
        private readonly IHttpProvider _httpProvider;
        private readonly IHPSystemUtilities _systemUtilities;
        private readonly IConnectionHelper _connectionHelper;

        private IDeviceVm _deviceVm;
        private IShellTitleBar _shellTitleBar;
        private IDeviceStatus _deviceStatus;
        private IResourceInstance _resourceInstance;
        private ICommonUiHelper _commonUiHelper;
        private ISystemInfo _systemInfo;
        private ISupportViewModel _supportViewModel;
        private IHPLauncher _launcher;
        private IConnectedService _connectedService;

        private bool _waitingForData;
        private String _errorTitleText = String.Empty;
        private String _errorBodyText = String.Empty;
        private ErrorModalDlg _activeModalDlg = ErrorModalDlg.None;

        private bool _showOKBtn = false;
        private bool _showRetryBtn = false;
        private bool _showCancelBtn = false;
        private bool _showTryAgainBtn = false;
        private bool _showChangeNetworkBtn = false;

        private string _jWebPageUri;

        public DeviceDataContract CurrentDevice { get; set; }

        public bool WaitingForData
        {
            get
            {
                return _waitingForData;
            }
            set
            {
                SetProperty(ref _waitingForData, value);
            }
        }
        /// <summary>
        /// turns on and off error dialog
        /// </summary>
        public ErrorModalDlg ActiveModalDlg
        {
            get
            {
                return _activeModalDlg;
            }
            set
            {
                // ShowErrorModal is derived from this value, so it gets a change notification only
                // when the value really changes.
                if (SetProperty(ref _activeModalDlg, value))
                {
                    RaisePropertyChanged(() => ShowErrorModal);
                }
            }
        }
        /// <summary>
        /// type of error modal dialog to show
        /// </summary>
        public enum ErrorModalDlg
        {
            None = 0,             // publish dlg is not active
            SignIn,
            NoInternetRetry,
            NoInternet,
            SignInError,
            TimeCheckError,
        };

        /// <summary>
        /// what answer the user gave as a response to the error modal dialog (ie what button was pressed)
        /// </summary>
        public enum ErrorModalDlgResponse
        {
            OK = 0,
            Retry,
            TryAgain,
            ChangeNetwork,
            Cancel,
        };

        public enum ErrorModalDlgState
        {
            NoError = 0,
            Error,
            Retried,
            NoMoreRetries,
            Cancel,
        };

        /// <summary>
        /// Bound to the dialog's visibility and kept in sync by the ActiveModalDlg setter.
        /// </summary>
        public bool ShowErrorModal => ActiveModalDlg != ErrorModalDlg.None;

        /// <summary>
        /// title displayed in error dialog
        /// </summary>
        public string ErrorTitleText
        {
            get
            {
                return _errorTitleText;
            }
            set
            {
                SetProperty(ref _errorTitleText, value);
            }
        }
        /// <summary>
        /// body of text displayed in error dialog
        /// </summary>
        public string ErrorBodyText
        {
            get
            {
                return _errorBodyText;
            }
            set
            {
                SetProperty(ref _errorBodyText, value);
            }
        }
        /// <summary>
        /// displays OK button on error dialog if set to true
        /// </summary>
        public bool ShowOKBtn
        {
            get
            {
                return _showOKBtn;
            }
            set
            {
                SetProperty(ref _showOKBtn, value);
            }
        }
        /// <summary>
        /// displays Retry button on error dialog if set to true
        /// </summary>
        public bool ShowRetryBtn
        {
            get
            {
                return _showRetryBtn;
            }
            set
            {
                SetProperty(ref _showRetryBtn, value);
            }
        }
        /// <summary>
        /// displays Cancel button on error dialog if set to true
        /// </summary>
        public bool ShowCancelBtn
        {
            get
            {
                return _showCancelBtn;
            }
            set
            {
                SetProperty(ref _showCancelBtn, value);
            }
        }
        /// <summary>
        /// displays Try Again! button on error dialog if set to true
        /// </summary>
        public bool ShowTryAgainBtn
        {
            get
            {
                return _showTryAgainBtn;
            }
            set
            {
                SetProperty(ref _showTryAgainBtn, value);
            }
        }
        /// <summary>
        /// displays Change Network button on error dialog if set to true
        /// </summary>
        public bool ShowChangeNetworkBtn
        {
            get
            {
                return _showChangeNetworkBtn;
            }
            set
            {
                SetProperty(ref _showChangeNetworkBtn, value);
            }
        }
        /// <summary>
        /// will display second tier content given
        /// </summary>
        public string JWebPageUri
        {
            get
            {
                return _jWebPageUri;
            }
            set
            {
                SetProperty(ref _jWebPageUri, value);
            }
        }

        /// <summary>
        /// function called after the user presses on a button in the error dialog 
        /// </summary>
        /// <param name="btn"></param>
        public async Task<Boolean> HandleErrorModalDlgResponse(ErrorModalDlgResponse btn)
        {
            bool bSuccess = false;
            bool bRetryOperation = false;

            switch (btn)
            {
                case ErrorModalDlgResponse.Cancel:
                    ActivateModalDlg(ErrorModalDlg.None);
                    _shellTitleBar?.NavigateTo(PageId.Main, null);
                    break;

                case ErrorModalDlgResponse.Retry:
                    // The count is saved here and restored after the delay, so a change made to it
                    // during the await is undone.
                    int prevAvailretries = _errorRetriesAvailable;
                    ActiveModalDlg = ErrorModalDlg.None;
                    // HACK: do not remove following delay! when activating a modal dlg, first it must be turned off WAIT and then back on to parse data correctly
                    await Task.Delay(10);
                    _errorRetriesAvailable = prevAvailretries;

                    // Like Init, a missing DeviceDiscoveryService counts as no internet.
                    if (_deviceManager?.DeviceDiscoveryService == null || !_deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable()) // using default namespace as we do not want to check device network
                    {
                        // Each failed retry uses one retry, and the no-retry dialog appears once
                        // none are left. With the default of 2, the checks see 2, 1 and 0, so the
                        // third failed retry shows NoInternet. That dialog then sets the counter
                        // to 0, and the decrement below makes it -1.
                        if (_errorRetriesAvailable > 0)
                        {
                            ActivateModalDlg(ErrorModalDlg.NoInternetRetry);
                        }
                        else
                        {
                            ActivateModalDlg(ErrorModalDlg.NoInternet);
                        }
                        _errorRetriesAvailable--;
                    }
                    else
                    {
                        // Once the internet is back, Startup runs again and reloads the web page
                        // URI.
                        await Startup();
                        bSuccess = true;
                        bRetryOperation = true;
                    }
                    break;

                case ErrorModalDlgResponse.TryAgain:
                    bRetryOperation = true;
                    break;

                case ErrorModalDlgResponse.OK:
                default:
                    break;
            }

            if (bRetryOperation)
            {
                if (bSuccess)
                {
                    ActivateModalDlg(ErrorModalDlg.None);
                }
            }

            return bSuccess;
        }

        #region HELPER FUNCTIONS

        /// <summary>
        /// Given a resource ID will query the resource parser for the correct string content
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        private string GetLocalizedString(string resourceId)
        {
            // Falls back to a visible placeholder naming the missing id instead of returning null,
            // so a missing resource shows up in the UI.
            return _resourceInstance?.GetString(resourceId) ?? $"Missing string: {resourceId}";
        }

        private void DisplayErrorByStrings(string title, string body)
        {
            ErrorTitleText = title;
            ErrorBodyText = body;
            WaitingForData = false; // this is necessary to turn off the WAIT spinner (otherwise it will never turn off since we reset connection at this point)
        }

        /// <summary>
        /// The prefix goes before the title and the suffix after the body. Both default to empty,
        /// so plain id lookups are unchanged.
        /// </summary>
        private void DisplayErrorById(string idTitle, string idBody, string titlePrefix = "", string bodysuffix = "")
        {
            string strTitle = titlePrefix + GetLocalizedString(idTitle);
            string strBody = GetLocalizedString(idBody) + bodysuffix;

            DisplayErrorByStrings(strTitle, strBody);
        }

        /// <summary>
        /// Hides every button first, so each case only turns on the buttons it needs.
        /// ActiveModalDlg is set last, so when the dialog appears its text and buttons are already
        /// in place.
        /// </summary>
        private void ActivateModalDlg(ErrorModalDlg dlg)
        {
            ShowOKBtn = false;
            ShowRetryBtn = false;
            ShowTryAgainBtn = false;
            ShowChangeNetworkBtn = false;
            ShowCancelBtn = false;

            switch (dlg)
            {
                case ErrorModalDlg.None:
                    ErrorTitleText = String.Empty;
                    ErrorBodyText = String.Empty;
                    // Closing the dialog uses up any remaining retries, so the next retryable
                    // dialog starts again from DEF_RETRIES.
                    _errorRetriesAvailable = 0;
                    break;

                case ErrorModalDlg.NoInternetRetry:
                    DisplayErrorById("InternetErrorTitle", "InternetDisconnectedWithRetryMsg");
                    ShowRetryBtn = true;
                    ShowCancelBtn = true;
                    ShowChangeNetworkBtn = true;
                    // A counter that is still above zero is kept, so reopening during a retry does
                    // not refill it. Only a counter at zero is refilled.
                    if (_errorRetriesAvailable == 0)
                    {
                        _errorRetriesAvailable = DEF_RETRIES;
                    }
                    break;

                case ErrorModalDlg.NoInternet:
                    DisplayErrorById("InternetErrorTitle", "InternetDisconnectedNoRetryMsg");
                    ShowCancelBtn = true;
                    // Dialogs with no retry path set the counter to 0, so a later retryable dialog
                    // starts with the full count again.
                    _errorRetriesAvailable = 0;
                    break;

                case ErrorModalDlg.SignIn:
                    DisplayErrorById("SignInTitle", "SignInText");
                    ShowOKBtn = true;
                    _errorRetriesAvailable = 0;
                    break;

                case ErrorModalDlg.SignInError:
                    DisplayErrorById("SignInErrorTitle", "SignInErrorText");
                    ShowTryAgainBtn = true;
                    ShowCancelBtn = true;
                    if (_errorRetriesAvailable == 0)
                    {
                        _errorRetriesAvailable = DEF_RETRIES;
                    }
                    break;

                case ErrorModalDlg.TimeCheckError:
                    DisplayErrorById("SignInErrorTitle", "SignInErrorTimeText");
                    ShowOKBtn = true;
                    _errorRetriesAvailable = 0;
                    break;
            }
            ActiveModalDlg = dlg;
        }


        #endregion HELPER FUNCTIONS



        #region Run Startup Code

        /// <summary>
        /// Clears any dialog, including its retry count, then points the web view at the dashboard
        /// URL. The spinner is on only while the URI is being set.
        /// </summary>
        private async Task Startup()
        {
            Logger?.LogEnter();

            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            string url = CommonConventionsPerServer.Singleton.HP_ACCOUNT_DASHBOARD_URL;

            // A developer setting swaps in a different stack URL in place of the per-server
            // dashboard URL.
            if (_devSettings.IsCustomFeatureEnabled("UseHpsmartDevStack"))
            {
                url = "https://www.devstack.example/ucde";  // as of right now we are in US 
            }

            Logger?.LogInfo(LogLevel.Info, "Setting JWeb control URI to: " + url);
            JWebPageUri = url;

            // this seems redundant but it is necessary, i have no idea why
            await Task.Delay(10);

            WaitingForData = false;

            // Logger is not null-checked here, unlike LogEnter, so a null logger throws at this
            // point.
            Logger.LogExit();
        }

        #endregion Run Startup Code 

        /// <summary>
        /// Only logs the URI being opened.
        /// </summary>
        public void HandleOnNavigationStarted(JWebView sender, JWebViewNavigationStartedEventArgs e)
        {
            Logger?.LogEnter();
            Logger?.LogInfo(LogLevel.Info, $"{e.Uri}");
            Logger.LogExit();
        }

        /// <summary>
        /// Only logs the result, and does not open an error dialog when navigation fails.
        /// </summary>
        public void HandleOnNavigationCompleted(JWebView sender, JWebViewNavigationCompletedEventArgs e)
        {
            Logger?.LogEnter();
            Logger?.LogInfo(LogLevel.Info, $"{e.Uri}, Status: {e.ErrorStatus}, Success: {e.IsSuccess}");
            Logger.LogExit();
        }

    } // class
} // namespace AccountDashboard
