/*
 * Drives a cloud print queue page. The constructor captures its services and looks up two resource
 * modules. Initialize builds three service URIs from the server base URI and loads localized error
 * strings. If internet is available it invokes the supplied setUri action; otherwise it raises an
 * error modal with try-again, cancel and change-network buttons, and TryAgainHandler repeats the
 * same check. A setup flow runs SetupGetStartedHandler, which wraps InstallRoamQueue with
 * RoamQueueInstalling and then sets RoamQueueInstalled or RoamQueueInstallError; the OK,
 * try-again, cancel and done handlers move on from those states.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Diagnostics;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SwaggerSvcs.Portal;
using System.Dynamic;
using Newtonsoft.Json;



namespace IXVEVO.ExtensionsVm.CloudQueue
{
    /// <summary>
    /// Every public property writes through SetProperty from BindableBase, so bindings are notified
    /// through that call.
    /// </summary>
    public class CloudQueueViewModel : BindableBase
    {
       
        #region Method Properties
        private IExtensionCommand ShareTargetCmd { get; set; }
        private IShellTitleBar ShellTitleBar { get; set; }
        private IDeviceManager _deviceManager { get; set; }
        private ILogHelper _logger { get; set; }
        private IHPDiagnostics _diagnostics{ get; set; }
        /// <summary>
        /// Both are set once in the constructor; Initialize reads its error and button strings from
        /// the JWebViews instance.
        /// </summary>
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstanceJwebView { get; set; }
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstanceCloudQueue { get; set; }

        private string _cloudQueueUri = string.Empty;
        public string CloudQueueUri
        {
            get { return _cloudQueueUri; }
            set { SetProperty(ref _cloudQueueUri, value); }
        }
        private string _cloudQueueSettingsUri = string.Empty;
        public string CloudQueueSettingsUri
        {
            get { return _cloudQueueSettingsUri; }
            set { SetProperty(ref _cloudQueueSettingsUri, value); }
        }
        
        private string _privatePickupUri = string.Empty;
        public string PrivatePickupUri
        {
            get { return _privatePickupUri; }
            set { SetProperty(ref _privatePickupUri, value); }
        }


        /// <summary>
        /// Initialize sets this true on both the online and offline paths.
        /// </summary>
        private bool _showQueueDashBoard;
        public bool ShowQueueDashBoard
        {
            get { return _showQueueDashBoard; }
            set { SetProperty(ref _showQueueDashBoard, value); }
        }
        
        /// <summary>
        /// This class only clears it, in SetupOKButtonHandler; it never sets it true.
        /// </summary>
        private bool _showRoamQueueSetup;
        public bool ShowRoamQueueSetup
        {
            get {  return _showRoamQueueSetup; }
            set { SetProperty(ref _showRoamQueueSetup, value); }
        }

        private bool _showRoamQueueGetStarted;
        public bool ShowRoamQueueGetStarted
        {
            get { return _showRoamQueueGetStarted; }
            set { SetProperty(ref _showRoamQueueGetStarted, value); }
        }


        /// <summary>
        /// Set true before InstallRoamQueue is awaited and false after it returns.
        /// </summary>
        private bool _roamQueueInstalling;
        public bool RoamQueueInstalling
        {
            get { return _roamQueueInstalling; }
            set { SetProperty(ref _roamQueueInstalling, value); }
        }


        /// <summary>
        /// Set by a successful install and cleared by SetupOKButtonHandler.
        /// </summary>
        private bool _roamQueueInstalled;
        public bool RoamQueueInstalled
        {
            get {  return _roamQueueInstalled; }
            set { SetProperty(ref _roamQueueInstalled, value); }
        }


        /// <summary>
        /// Set when the install reports cancellation. SetupTryAgainButtonHandler and
        /// SetupDoneButtonHandler clear it; SetupGetStartedHandler does not.
        /// </summary>
        private bool _roamQueueInstallError;
        public bool RoamQueueInstallError
        {
            get { return _roamQueueInstallError; }
            set { SetProperty(ref _roamQueueInstallError, value); }
        }

        /// <summary>
        /// Raised only by Initialize's offline branch and cleared only by TryAgainHandler.
        /// </summary>
        private bool _showErrorModal;
        public bool ShowErrorModal
        {
            get { return _showErrorModal; }
            set { SetProperty(ref _showErrorModal, value); }
        }

        /// <summary>
        /// The error and button texts are filled once in Initialize from the JWebViews resources.
        /// </summary>
        private string _errorTitleText = string.Empty;
        public string ErrorTitleText
        {
            get { return _errorTitleText; }
            set { SetProperty(ref _errorTitleText, value); }
        }
        private string _errorBodyText  = string.Empty;
        public string ErrorBodyText
        {
            get { return _errorBodyText; }
            set { SetProperty(ref _errorBodyText, value); }
        }

        private string _changeNetworkBtn = string.Empty;
        public string ChangeNetworkBtn
        {
            get { return _changeNetworkBtn; }
            set { SetProperty(ref _changeNetworkBtn, value); }
        }

        private string _cancelBtn = string.Empty;
        public string CancelBtn
        {
            get { return _cancelBtn; }
            set { SetProperty(ref _cancelBtn, value); }
        }

        private string _tryAgainBtn = string.Empty;
        public string TryAgainBtn
        {
            get { return _tryAgainBtn; }
            set { SetProperty(ref _tryAgainBtn, value); }
        }

        private bool _showOKBtn;
        public bool ShowOKBtn
        {
            get { return _showOKBtn; }
            set { SetProperty(ref _showOKBtn, value); }
        }


        private bool _showPrivatePickup;
        public bool ShowPrivatePickup
        {
            get { return _showPrivatePickup; }
            set { SetProperty(ref _showPrivatePickup, value); }
        }

        


        private bool _showRetryBtn;
        public bool ShowRetryBtn
        {
            get  { return _showRetryBtn; }
            set { SetProperty(ref _showRetryBtn, value); }
        }


        /// <summary>
        /// Like the try-again and change-network flags, this is set with the error modal in
        /// Initialize and cleared with it in TryAgainHandler.
        /// </summary>
        private bool _showCancelBtn;
        public bool ShowCancelBtn
        {
            get { return _showCancelBtn; }
            set  {SetProperty(ref _showCancelBtn, value); }
        }


        private bool _showTryAgainBtn;
        public bool ShowTryAgainBtn
        {
            get  { return _showTryAgainBtn; }
            set { SetProperty(ref _showTryAgainBtn, value); }
        }


        private bool _showChangeNetworkBtn;
        public bool ShowChangeNetworkBtn
        {
            get { return _showChangeNetworkBtn; }
            set { SetProperty(ref _showChangeNetworkBtn, value); }
        }


        #endregion


        /// <summary>
        /// Completes with true on every call.
        /// </summary>
        public async Task<bool> IsRoamQueInstalled()
        {
            return true;
        }
        
        /// <summary>
        /// Waits 10 ms, then reports success unless the token is cancelled. A null token counts as
        /// not cancelled, because null ?? false gives false and its negation gives true. Calling
        /// Cancel during the delay yields false.
        /// </summary>
        private async Task<bool> InstallRoamQueue(CancellationToken? token)
        {
            await Task.Delay(10);
            return !(token?.IsCancellationRequested ?? false);
        }


        /// <summary>
        /// Both resource lookups happen once here; Initialize later reads its strings from the
        /// JWebViews instance.
        /// </summary>
        public CloudQueueViewModel(IShellTitleBar shellTitlebar, IDeviceManager deviceManager, IHPDiagnostics diagnostics, ILogHelper logger) : base(PageId.PrivatePickup, PageId.None)
        {
            ShellTitleBar = shellTitlebar;
            _deviceManager = deviceManager;
            _logger = logger; 
            _diagnostics = diagnostics;
            _resourceInstanceCloudQueue = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.CloudQueue);
            _resourceInstanceJwebView = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.JWebViews);
        }
        /// <summary>
        /// A new source is created for each install attempt; SetupCancelButtonHandler cancels
        /// whichever one is current.
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }
        /// <summary>
        /// Invoked when Initialize or TryAgainHandler finds internet and when setup OK is pressed;
        /// a null action means nothing happens.
        /// </summary>
        private Action _setUri { get; set; }

        /// <summary>
        /// Runs synchronously since it awaits nothing. Being async void, callers cannot await it or
        /// observe its exceptions through a Task.
        /// </summary>
        public async void Initialize(Action setUri = null)
        {

            // These two URIs are written to backing fields, bypassing SetProperty, so no change
            // notification fires for them. Both get the same printers path appended to the base
            // URI, while PrivatePickupUri goes through its setter with the jobQueue path.
            _cloudQueueSettingsUri = CommonConventionsPerServer.Singleton.HPC3_BASE_URI + @"gateway/services/print-on-the-go/printers";
            _cloudQueueUri = CommonConventionsPerServer.Singleton.HPC3_BASE_URI + @"gateway/services/print-on-the-go/printers";
            PrivatePickupUri = CommonConventionsPerServer.Singleton.HPC3_BASE_URI + @"gateway/services/print-on-the-go/jobQueue";

            ErrorTitleText = _resourceInstanceJwebView.GetString("InternetErrorTitle");
            ErrorBodyText = _resourceInstanceJwebView.GetString("InternetDisconnectedWithRetryMsg");
            ChangeNetworkBtn = _resourceInstanceJwebView.GetString("ChangeNetworkBtn/Content");
            CancelBtn = _resourceInstanceJwebView.GetString("CancelBtn/Content");
            TryAgainBtn = _resourceInstanceJwebView.GetString("TryAgainBtn/Content");

            // Stored before the connectivity check so that TryAgainHandler and
            // SetupOKButtonHandler can invoke it later, even when it is not invoked now.
            _setUri = setUri;
            // The && chain stops at the first null, so DeviceDiscoveryService is not dereferenced
            // when the manager is missing. A null device manager therefore falls into the offline
            // branch.
            if (_deviceManager != null && _deviceManager.DeviceDiscoveryService!= null && _deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable(""))
            {
                ShowQueueDashBoard = true;
                _setUri?.Invoke();
            }
            else
            {
                // The offline branch still shows the dashboard, layers the error modal and its
                // three buttons over it, and withholds setUri until TryAgainHandler finds
                // internet.
                ShowQueueDashBoard = true;
                ShowErrorModal = true;
                ShowTryAgainBtn = true;
                ShowCancelBtn = true;
                ShowChangeNetworkBtn = true;
            }
        }



        /// <summary>
        /// A fresh CancellationTokenSource per attempt means a cancel from an earlier attempt does
        /// not carry over. The outcome sets one of RoamQueueInstalled or RoamQueueInstallError to
        /// true but clears neither.
        /// </summary>
        public async Task SetupGetStartedHandler()
        {
            RoamQueueInstalling = true;
            CancelSource = new CancellationTokenSource();
            var isRoamQueInstalled = await InstallRoamQueue(CancelSource?.Token);
            RoamQueueInstalling = false;


            if (isRoamQueInstalled)
            {
                RoamQueueInstalled = true;
            }
            else
            {
                RoamQueueInstallError = true;
            }

        }

        

        /// <summary>
        /// Closes setup and clears the installed flag before invoking setUri, which stays null
        /// until Initialize has stored it.
        /// </summary>
        public async Task SetupOKButtonHandler()
        {
            ShowRoamQueueSetup = false;
            RoamQueueInstalled = false;
            _setUri?.Invoke();
        }
        /// <summary>
        /// Clears the error flag first, because SetupGetStartedHandler only sets flags and never
        /// resets them.
        /// </summary>
        public async Task SetupTryAgainButtonHandler()
        {
            RoamQueueInstallError = false;
            await SetupGetStartedHandler();
        }

        /// <summary>
        /// Cancels the current install attempt, if any, before going home; if no attempt has
        /// started, CancelSource is null and only navigation happens.
        /// </summary>
        public async Task SetupCancelButtonHandler()
        {
            CancelSource?.Cancel();
            ShellTitleBar?.GoHome();
        }
        /// <summary>
        /// Unlike the cancel handler, this leaves CancelSource alone; it only clears the error flag
        /// and goes home.
        /// </summary>
        public async Task SetupDoneButtonHandler()
        {
            RoamQueueInstallError = false;
            ShellTitleBar?.GoHome();
        }

        /// <summary>
        /// Goes home without changing any flags.
        /// </summary>
        public async Task CancelHandler()
        {
            ShellTitleBar?.GoHome();
        }

        /// <summary>
        /// Re-checks the internet connection and reloads the current uri when it is available.
        /// </summary>
        /// <returns></returns>
        public async Task TryAgainHandler()
        {
            // Same check as Initialize; when still offline, nothing changes and the modal stays
            // open.
            if (_deviceManager != null && _deviceManager.DeviceDiscoveryService != null && _deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable(""))
            {
                ShowErrorModal = false;
                ShowTryAgainBtn = false;
                ShowCancelBtn = false;
                ShowChangeNetworkBtn = false;
                _setUri?.Invoke();
            }
        }
    }
}
