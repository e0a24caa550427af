using System;
using System.Linq;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.JWebVms
{
    /// <summary>
    /// A page of the vendor's portal in the embedded web view: Init titles the page and, with the
    /// internet there, runs the page's Startup, which sets JWebPageUri; without it the no-internet
    /// dialog opens, whose Retry tries again while retries are left. Only one dialog is active at a
    /// time; None means none is showing.
    /// </summary>
    public abstract class HpJWebVmBase : BindableBase
    {
        private const int DEF_RETRIES = 2;

        protected readonly IAppSettings _appSettings;
        protected readonly IHPSystemUtilities _systemUtilities;
        private readonly IDeviceManager _deviceManager;
        private readonly string _titleResId;
        private IShellTitleBar _shellTitleBar;
        private IResourceInstance _resourceInstance;
        private int _errorRetriesAvailable;
        private bool _waitingForData;
        private string _jWebPageUri;
        private ErrorModalDlg _activeModalDlg = ErrorModalDlg.None;

        protected HpJWebVmBase(PageId thisPageId, PageId masterPageId, ILogHelper logHelper, IDeviceManager deviceManager, string titleResId, IAppSettings appSettings, IHPSystemUtilities sysUtils)
            : base(thisPageId, masterPageId)
        {
            Logger = logHelper;
            _deviceManager = deviceManager;
            _titleResId = titleResId;
            _appSettings = appSettings;
            _systemUtilities = sysUtils;
        }

        /// <summary>
        /// The dialogs the page shows.
        /// </summary>
        public enum ErrorModalDlg
        {
            None = 0,
            NoInternetRetry,
            NoInternet,
        }

        /// <summary>
        /// The button the user pressed in the dialog.
        /// </summary>
        public enum ErrorModalDlgResponse
        {
            Retry,
            Cancel,
        }

        public ILogHelper Logger { get; set; }

        public string Title { get; private set; }

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        /// <summary>
        /// The address the web view shows.
        /// </summary>
        public string JWebPageUri
        {
            get { return _jWebPageUri; }
            set { SetProperty(ref _jWebPageUri, value); }
        }

        public ErrorModalDlg ActiveModalDlg
        {
            get { return _activeModalDlg; }
            private set { SetProperty(ref _activeModalDlg, value); }
        }

        public string ErrorTitleText { get; private set; }

        public string ErrorBodyText { get; private set; }

        public bool ShowRetryBtn => ActiveModalDlg == ErrorModalDlg.NoInternetRetry;

        /// <summary>
        /// True when the page's address was set, false when the no-internet dialog opened instead.
        /// </summary>
        public async Task<bool> Init(IShellTitleBar shellTitleBar, IResourceInstance resourceInstance, IDeviceVm deviceVm)
        {
            Logger?.LogEnter(ThisPageId.ToString());
            _shellTitleBar = shellTitleBar;
            _resourceInstance = resourceInstance;
            Title = _resourceInstance?.GetString(_titleResId);
            _shellTitleBar?.SetTitleBarElements(Title, ThisPageId);
            _errorRetriesAvailable = DEF_RETRIES;
            if (IsInternetAvailable())
            {
                await Startup();
            }
            else
            {
                ActivateModalDlg(ErrorModalDlg.NoInternetRetry);
            }
            Logger?.LogExit(ActiveModalDlg.ToString());
            return ActiveModalDlg == ErrorModalDlg.None;
        }

        /// <summary>
        /// Cancel goes home; Retry runs Startup again once the internet is back, else uses up a retry
        /// and shows the dialog again, without Retry when none is left.
        /// </summary>
        public async Task<bool> HandleErrorModalDlgResponse(ErrorModalDlgResponse btn)
        {
            Logger?.LogEnter(btn.ToString());
            if (btn == ErrorModalDlgResponse.Cancel)
            {
                ActivateModalDlg(ErrorModalDlg.None);
                _shellTitleBar?.GoHome();
            }
            else if (IsInternetAvailable())
            {
                await Startup();
            }
            else
            {
                _errorRetriesAvailable--;
                ActivateModalDlg(_errorRetriesAvailable > 0 ? ErrorModalDlg.NoInternetRetry : ErrorModalDlg.NoInternet);
            }
            Logger?.LogExit(ActiveModalDlg.ToString());
            return ActiveModalDlg == ErrorModalDlg.None;
        }

        /// <summary>
        /// Sets JWebPageUri.
        /// </summary>
        protected abstract Task<bool> Startup();

        /// <summary>
        /// The configured address; the test address, then the local one, stand in where it is not
        /// given.
        /// </summary>
        protected string GetAppropriateStack(string configured, string test, string local)
        {
            return new[] { configured, test, local }.First(uri => !string.IsNullOrEmpty(uri));
        }

        /// <summary>
        /// The dialog's texts are in place when ActiveModalDlg changes.
        /// </summary>
        protected void ActivateModalDlg(ErrorModalDlg dlg)
        {
            ErrorTitleText = dlg == ErrorModalDlg.None ? string.Empty : _resourceInstance?.GetString("InternetErrorTitle");
            ErrorBodyText = dlg == ErrorModalDlg.None ? string.Empty : _resourceInstance?.GetString(dlg == ErrorModalDlg.NoInternetRetry ? "InternetDisconnectedWithRetryMsg" : "InternetDisconnectedNoRetryMsg");
            WaitingForData = false;
            ActiveModalDlg = dlg;
        }

        private bool IsInternetAvailable()
        {
            return _deviceManager?.DeviceDiscoveryService?.ConnectionHelper.IsInternetAvailable() == true;
        }
    }
}
