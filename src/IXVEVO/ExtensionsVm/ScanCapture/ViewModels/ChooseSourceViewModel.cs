/*
 * Drives the source-selection screen of scan capture. It decides whether scanning, camera and
 * import can be offered for a device, and routes the user to the matching capture page. InitDevice
 * resets the availability flags, asks CheckFeatureAvailability for scan and camera support, then
 * verifies the connection and raises change notifications for the bound view. The Launch methods
 * record the chosen flow in _currentFlow and show a one-time explanatory modal on first use;
 * otherwise they call LaunchUI, which navigates through the title bar with a ScanCaptureNavParms
 * carrying that flow. First-launch flags live in app settings, and writes to them are serialized
 * by one semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Chimera.Discovery.DataModel;
using Foundation;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using DiscoveredDevice = Chimera.Discovery.DataModel.DiscoveredDevice;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.ScanCapture.ViewModels
{
    /// <summary>
    /// Navigation payload handed to the destination page; LaunchUI fills only CurrentFlow, so
    /// IsPhoto and SourceVm keep their defaults there.
    /// </summary>
    public class ScanCaptureNavParms
    {
        public ScanCaptureNavParms(CurrentFlowEnum currentFlow)
        {
            CurrentFlow = currentFlow;
        }

        public CurrentFlowEnum CurrentFlow { get; set; }

        public bool IsPhoto { get; set; }

        public ChooseSourceViewModel SourceVm { get; set; }
    }

	public class ChooseSourceViewModel : BindableBase
	{
		private readonly IAppSettings _appSettings;
		private readonly IHPSystemUtilities _systemUtils;
		private readonly IHPFileSystem _fileSystem;
		private readonly IShellTitleBar _shellTitleBar;
		private readonly ILogHelper _logger;
	    /// <summary>
	    /// Discovery-model device built from the contract in InitDevice; it stays null until a
	    /// branch there calls CreateDevice.
	    /// </summary>
	    private Chimera.Discovery.DataModel.DiscoveredDevice _device;
        private readonly HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
	    private readonly string _versionString;
        /// <summary>
        /// Initial and maximum count of 1, so only one first-launch setting write runs at a time.
        /// </summary>
        private readonly SemaphoreSlim _firstLaunchSettingLock = new SemaphoreSlim(1, 1);
        private CurrentFlowEnum _currentFlow;


        /// <summary>
        /// The title bar and logger may be null; every use of them goes through the
        /// null-conditional operator, so navigation and logging are simply skipped when they are
        /// missing.
        /// </summary>
        public ChooseSourceViewModel(string versionString, IAppSettings appSettings, 
            IHPSystemUtilities systemUtils, IShellTitleBar shellTitleBar = null, 
            IHPFileSystem fileSystem = null, ILogHelper logger = null)
		{
			_appSettings = appSettings;
			_versionString = versionString;
			_logger = logger;
			_systemUtils = systemUtils;
			_shellTitleBar = shellTitleBar;
			_fileSystem = fileSystem;
            // Resolved once at construction and used later to look up the localized first-launch
            // modal texts.
            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.ScanCapture);
		}

		#region PrivateFields

		private bool _scanAvailable;
        private bool _cameraAvailable;
		private bool _cameraFound;
		private bool _deviceFound;
		private bool _showNotConnected;
		private bool _showPageLiftFirstLaunch;
        private string _pageLiftFirstLaunchText;
        private bool _showCameraFirstLaunch;
        private string _CameraFirstLaunchText;
        private bool _showscanFirstLaunch;
        private BindableCommand _deviceErrorOkCommand;
		private BindableCommand _cancelCommand;
		private BindableCommand _okCommand;

		#endregion

		#region Properties


        public CurrentFlowEnum CurrentFlow => _currentFlow;

	    public bool ScanAvailable
		{
			get { return _scanAvailable; }
			set
			{
				SetProperty(ref _scanAvailable, value);
			}
		}
        public bool CameraAvailable
        {
            get { return _cameraAvailable; }
            set
            {
                SetProperty(ref _cameraAvailable, value);
            }
        }
		public bool CameraFound
		{
			get { return _cameraFound; }
			set
			{
				SetProperty(ref _cameraFound, value);
			}
		}
		public bool DeviceFound
		{
			get { return _deviceFound; }
			set
			{
				SetProperty(ref _deviceFound, value);
			}
		}
		public bool ShowNotConnected
		{
			get { return _showNotConnected; }
			set
			{
				SetProperty(ref _showNotConnected, value);
			}
		}
		public bool ShowPageLiftFirstLaunch
		{
			get { return _showPageLiftFirstLaunch; }
			set
			{
				SetProperty(ref _showPageLiftFirstLaunch, value);
			}
		}

        public string PageLiftFirstLaunchText
        {
            get { return _pageLiftFirstLaunchText; }
            set
            {
                SetProperty(ref _pageLiftFirstLaunchText, value);
            }
        }

        public bool ShowCameraFirstLaunch
        {
            get { return _showCameraFirstLaunch; }
            set
            {
                SetProperty(ref _showCameraFirstLaunch, value);
            }
        }
        public string CameraFirstLaunchText
        {
            get { return _CameraFirstLaunchText; }
            set
            {
                SetProperty(ref _CameraFirstLaunchText, value);
            }
        }

        public bool ShowScanFirstLaunch
        {
            get { return _showscanFirstLaunch; }
            set
            {
                SetProperty(ref _showscanFirstLaunch, value);
            }
        }
        /// <summary>
        /// Dismisses the not-connected screen by clearing the flag through the property, so the
        /// view is notified.
        /// </summary>
        public BindableCommand DeviceErrorOkCommand => _deviceErrorOkCommand ?? (_deviceErrorOkCommand =
                           new BindableCommand(() => { ShowNotConnected = false; }));

        /// <summary>
        /// Hides only the page-lift (import) first-launch modal without navigating; the camera and
        /// scan modal flags are left as they are.
        /// </summary>
        public BindableCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new BindableCommand(() =>
                                                   {
                                                       ShowPageLiftFirstLaunch = false;
                                                   }));

        /// <summary>
        /// Lets the first-launch modals continue into the flow that was stored in _currentFlow
        /// before the modal was shown.
        /// </summary>
        public BindableCommand OkCommand => _okCommand ?? (_okCommand = new BindableCommand(LaunchUI));

	    #endregion

		#region MainMethods

		public async Task InitDevice(DeviceDataContract device, IConnectionHelper helper)
		{
		    // Backing fields are written directly, not through the properties, so the view sees
		    // one batch of notifications at the end instead of intermediate states.
		    _showNotConnected = false;
		    _showPageLiftFirstLaunch = false;
		    _showCameraFirstLaunch = false;
		    _scanAvailable = false;
		    _deviceFound = false;
		    _cameraAvailable = false;
		    _cameraFound = false;

			// May set ScanAvailable to true and refreshes the camera flags before the branches
			// below read ScanAvailable.
			await CheckFeatureAvailability(device);

			// if we don't have a device then show the not connected screen
			if (device == null)
			{
                 _logger?.LogInfo(LogLevel.Trace, $"InitDevice(), device = null.");
			    _showNotConnected = true;
			    // scan may work even without a connected device
			    _scanAvailable = true;
			}
			else if (device != null && ScanAvailable && !device.IsOnline || device.IsRemotePrinter)
			{
			    _logger?.LogInfo(LogLevel.Trace, $"ScanAvailable={ScanAvailable}, device.IsOnline={device.IsOnline}");

                // Check for network connectivity first. If we're connected over the network,
                // the PC may be connected via USB, which could cause WIA connection issues.
			    if (device.IsNetworkConnected)
			    {
			        //If connected via network, verify the network connection, not the other way.
			        if (!await DeviceDataContractExtensions.VerifyNetworkConnection(helper, device, false))
			        {
			            _showNotConnected = true;
			        }
			    }
                // Otherwise if we're connected via USB, verify the USB connection.
                // Remote devices do not have a local connection.
			    else if(!await DeviceDataContractExtensions.VerifyUsbConnection(helper, device))
			    {
			        _showNotConnected = true;
			    }
			}
			else
			{
			    // Example: an online USB device with WIA scan support has ScanAvailable true, so
			    // CreateDevice runs; a non-null result gives DeviceFound true and ShowNotConnected
			    // false.
			    if (ScanAvailable)
			    {
			        _device = await DiscoveredDevice.CreateDevice(device);
			        _deviceFound = _device != null && device.IsOnline;
			        _showNotConnected = !_deviceFound;
			    }
                else if (device != null && device.IsOnline && device.IsScanSupported)
                {
                    _showNotConnected = false;
                    _scanAvailable = true;

                    _device = await DiscoveredDevice.CreateDevice(device);
                    _deviceFound = _device != null && device.IsOnline;
			    }
			}

		    // Publishes the field values written above in one pass.
		    RaisePropertyChanged(() => ShowNotConnected);
		    RaisePropertyChanged(() => ScanAvailable);
		    RaisePropertyChanged(() => DeviceFound);
		    RaisePropertyChanged(() => CameraAvailable);
		    RaisePropertyChanged(() => CameraFound);
		}

	    /// <summary>
	    /// Scan goes straight to navigation when InitDevice found the device; otherwise the
	    /// not-connected screen is shown through the property, which raises its notification.
	    /// </summary>
	    public void LaunchScan()
	    {
           _currentFlow = CurrentFlowEnum.Scan;
            if (DeviceFound)
	        {
                LaunchUI();
	            
	        }
	        else
	        {
                _logger?.LogInfo(LogLevel.Trace, "LaunchScan() DeviceFound was false.");
	            ShowNotConnected = true;
	        }
	    }

        // to support the v1 DMUSM it seems that it's easiest to allow native code to set the current flow
        // rather than going through all the changes needed to get their code working. 
        public void LaunchScanView()
        {
            // The returned task is not awaited, so the caller returns at once while the settings
            // check and navigation continue asynchronously.
            LaunchScanAsync().ConfigureAwait(false);
        }

        private async Task LaunchScanAsync()
        {
            // LaunchScanAsync does not assign _currentFlow, so LaunchUI navigates according to
            // whichever flow was last stored.
            var osVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
            
            //if high sierra or later, show informative modal
            if (!await GetFirstScanLaunchComplete() && (int)osVersion.Major == 10 && (int)osVersion.Minor > 12)
            {
                CameraFirstLaunchText = _resourceInstance.GetString("CameraFirstLaunchText/Text");
                ShowScanFirstLaunch = true;
                // Marking the flag right after showing the modal means the next scan launch skips
                // the modal and goes to LaunchUI.
                await SetFirstScanLaunchComplete();
            }
            else
            {
                LaunchUI();
                
            }
        }

        public void LaunchCamera()
		{
			LaunchCameraAsync().ConfigureAwait(false);
		}

		private async Task LaunchCameraAsync()
		{
			// The flow is stored before the settings check so that OkCommand, pressed on the
			// modal, navigates to the camera page.
			_currentFlow = CurrentFlowEnum.Camera;

	        if (!await GetFirstCameraLaunchComplete())
	        {
                CameraFirstLaunchText = _resourceInstance.GetString("CameraFirstLaunchText/Text");
	            ShowCameraFirstLaunch = true;
	            // Once the flag is stored, the next launch goes directly to LaunchUI; if the write
	            // fails, the modal appears again next time.
	            await SetFirstCameraLaunchComplete();
	        }
	        else
	        {
                LaunchUI();
	            
	        }

		    
		}

		public void LaunchImport()
		{
		    LaunchImportAsync().ConfigureAwait(false);
		}

		private async Task LaunchImportAsync()
		{
		    // Stored before the modal for the same reason as the camera flow: OkCommand later
		    // reads it in LaunchUI.
		    _currentFlow = CurrentFlowEnum.Import;
		    if (!await GetFirstImportLaunchComplete())
		    {
                PageLiftFirstLaunchText = _resourceInstance.GetString("ImportFirstLaunch/Text");
                ShowPageLiftFirstLaunch = true;
		        await SetFirstImportLaunchComplete();
		    }
		    else
		    {
		        LaunchUI();
		    }
        }

        /// <summary>
        /// Closes the page-lift and camera first-launch modals, then maps the flow to its page; any
        /// other flow value navigates nowhere.
        /// </summary>
        private void LaunchUI()
        {
            ShowPageLiftFirstLaunch = false;
            ShowCameraFirstLaunch = false;
            var navParms = new ScanCaptureNavParms(_currentFlow);

            if (_currentFlow == CurrentFlowEnum.Scan)
            {
                _shellTitleBar?.NavigateTo(PageId.ScanStart, navParms);
            }
            else if (_currentFlow == CurrentFlowEnum.Camera)
            {
                _shellTitleBar?.NavigateTo(PageId.CameraCapture, navParms);
            }
            else if (_currentFlow == CurrentFlowEnum.Import)
            {
                _shellTitleBar?.NavigateTo(PageId.DocExtract, navParms);
            }
        }

        /// <summary>
        /// Scanning is enabled when a network connection comes with capture-app support, or a USB
        /// connection comes with WIA scan support. Without a device it leaves ScanAvailable
        /// unchanged, but the camera check still runs.
        /// </summary>
        public async Task CheckFeatureAvailability(DeviceDataContract device)
		{
			var osVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersion.ToString();
			var versionArray = osVersion.Split(new[] { "." }, StringSplitOptions.None);
			var majorVersion = int.Parse(versionArray[0]);
			var minorVersion = int.Parse(versionArray[1]);
           
            if (device != null && (device.IsNetworkConnected && device.IsCaptureAppSupported
                || device.IsUsbConnected && device.IsWiaScanSupported))
			{
				// Only ever set to true here, which is why InitDevice clears it before calling.
				ScanAvailable = true;
			}

            await CheckIfCameraAvailable();
        }

        public async Task CheckIfCameraAvailable()
        {
            // Both camera flags come from the system utilities and are set through the properties,
            // so each raises its own change notification.
            CameraAvailable = await _systemUtils.IsCameraAvailable();
            CameraFound = await _systemUtils.IsCameraEnabled();
        }

	    /// <summary>
	    /// The three Get methods share the "AppLevel" and "Visit" arguments and differ only in the
	    /// key, which must match the key written by the corresponding Set method.
	    /// </summary>
	    public async Task<bool> GetFirstCameraLaunchComplete()
	    {
	        // Reads are not taken under _firstLaunchSettingLock; only the writes are serialized.
	        return await _appSettings.HasVisitedPage("FirstDocCaptureCameraLaunchComplete", "AppLevel", "Visit");
	    }

        public async Task<bool> GetFirstImportLaunchComplete()
	    {
	        return await _appSettings.HasVisitedPage("FirstDocCaptureImportLaunchComplete", "AppLevel", "Visit");
	    }

	    public async Task<bool> GetFirstScanLaunchComplete()
	    {
	        return await _appSettings.HasVisitedPage("FirstScanLaunchComplete", "AppLevel", "Visit");
	    }

		public async Task<bool> SetFirstCameraLaunchComplete()
		{
		    // A false result means either that SetPageVisited returned false or that it threw and
		    // PerformLockedTask caught the exception.
		    bool result = await PerformLockedTask(async () =>
		    {
		        return await _appSettings.SetPageVisited(
		            "FirstDocCaptureCameraLaunchComplete", "AppLevel", "Visit");

		    });

		    if (result == false)
		    {
                _logger?.LogError("Failed to save doc capture camera first launch complete setting.");
		    }
		    return result;
		    
		}

	    public async Task<bool> SetFirstImportLaunchComplete()
	    {
	        bool result = await PerformLockedTask(async () =>
	        {
	            return await _appSettings.SetPageVisited(
	                "FirstDocCaptureImportLaunchComplete", "AppLevel", "Visit");

	        });

	        if (result == false)
	        {
                _logger?.LogError("Failed to save doc capture camera first launch complete setting.");
	        }
	        return result;
	        
	    }

	    public async Task<bool> SetFirstScanLaunchComplete()
	    {
	        bool result = await PerformLockedTask(async () =>
	        {
	            return await _appSettings.SetPageVisited(
                    "FirstScanLaunchComplete", "AppLevel", "Visit");

	        });

	        if (result == false)
	        {
                _logger?.LogError("Failed to save scan first launch complete setting.");
	        }
	        return result;
	        
	    }

        /// <summary>
        /// To avoid complications from concurrent read and write modifications, 
        /// only allow one read/write task to complete at a time.
        /// </summary>
        /// <param name="task">The task to run with the lock</param>
        /// <returns>The result of the task</returns>
        private async Task<bool> PerformLockedTask(Func<Task<bool>> task)
        {
            try
            {
                // Waits asynchronously so the calling context is not blocked while another
                // settings write finishes.
                await _firstLaunchSettingLock.WaitAsync();
                return await task();
            }
            catch (Exception e)
            {
                _logger?.LogException(nameof(ChooseSourceViewModel), e);
                return false;
            }
            finally
            {
                // Releasing in finally frees the slot even when the delegate throws, so later
                // first-launch writes are not blocked forever.
                _firstLaunchSettingLock.Release();
            }
        }

        #endregion

    }
}
