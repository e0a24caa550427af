using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// 'Please select a connection type to complete setup' screen
    /// </summary>
    public class OobeChooseConnectionViewModel : CancelPageViewModel
    {
        IResourceInstance _resourceInstance;

        private string _chooseConnectionTitleText;

        private IOobeSetupHelper _oobeSetupHelper;
        private ILogHelper _logger;
        private readonly IDeviceManager _deviceManager;

        OobeExtCommandEventArgs _oobeArgs;

        private bool _usbSelected;
        private bool _ethernetSelected;
        private bool _wifiSelected;

        private bool _showOkButton;
        private bool _waitingForData;
        private bool _showHelpInfoOverlay;
        private bool _initialized;

        
        public OobeChooseConnectionViewModel(IDeviceManager deviceManager, ILogHelper logger)
            :base(PageId.OobeChooseConnection)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (deviceManager == null) throw new ArgumentNullException(nameof(deviceManager)); 

            _deviceManager = deviceManager;
            _logger = logger;
            ShowCancelConfirmation = false;
        }

        //
        //  Databinding on the usercontrol uses this for display.
        //
        public string ChooseConnectionTitleText
        {
            get => _chooseConnectionTitleText;
            set => SetProperty(ref _chooseConnectionTitleText, value);
        }

        //
        //  Is the continue button visible
        //
        public bool ShowOkButton
        {
            get => _showOkButton;
            set => SetProperty(ref _showOkButton, value);
        }

        //
        //  Are we waiting for device discovery?
        //
        public bool WaitingForData
        {
            get => _waitingForData;
            set => SetProperty(ref _waitingForData, value);
        }

        //
        //  Two way binding that is synced with the RadioButton control.
        //  
        public bool WifiSelected
        {
            get => _wifiSelected;
            set => SetProperty(ref _wifiSelected, value);
        }

        //
        //  Two way binding that is synced with the RadioButton control.
        //  
        public bool EthernetSelected
        {
            get => _ethernetSelected;
            set => SetProperty(ref _ethernetSelected, value);
        }

        //
        //  Two way binding that is synced with the RadioButton control.
        //  
        public bool UsbSelected
        {
            get => _usbSelected;
            set => SetProperty(ref _usbSelected, value);
        }

        public bool DisplayInfoHelpOverlay
        {
            get => _showHelpInfoOverlay;
            set => SetProperty(ref _showHelpInfoOverlay, value);
        }

        //
        //  This needs men called once before Init
        //
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null) throw new ArgumentNullException(nameof(oobeArgs));

            _oobeArgs = oobeArgs; 
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null) throw new ArgumentNullException(nameof(_oobeSetupHelper));

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            
            // Get resources for this view
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

            // Copies the session flag onto the shared helper so later pages can read it from
            // there.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void InitForPhone()
        {

        }


        /// <summary>
        /// Resets every selection and overlay each time the page is shown, then runs discovery. The
        /// static event is signalled only after discovery completes, which releases the Next
        /// handler.
        /// </summary>
        public async Task Initialize()
        {
            _initialized = false;
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation();
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton();

            ShowCancelConfirmation = false;
            DisplayInfoHelpOverlay = false;
            UsbSelected = false;
            EthernetSelected = false;
            WifiSelected = false;
            ShowOkButton = false;
            WaitingForData = false;

            _oobeSetupHelper.CurrentState = OobeProgressStates.ChooseConn;
            ShowCancelConfirmation = false;

            long start = DateTime.Now.Ticks;


            List<Task> taskList = new List<Task>();
            Task discoverPrinters = Task.Run(async () =>
            {
                // Discovers only when the list exists and is empty, so a list filled earlier is
                // reused. A null result leaves the list unchanged.
                if (_oobeSetupHelper.DiscoveredPrinters != null && _oobeSetupHelper.DiscoveredPrinters.Count == 0 && _oobeSetupHelper.SetupUtils != null)
                {
                    var PrinterList = await _oobeSetupHelper.SetupUtils.DiscoverPrinters(null);
                    if (PrinterList != null)
                    {
                        _oobeSetupHelper.DiscoveredPrinters.Clear();
                        _oobeSetupHelper.DiscoveredPrinters.AddRange(PrinterList);
                    }
                }
            });
            taskList.Add(discoverPrinters);
            await Task.WhenAll(taskList);  
            _logger?.LogTiming("done with discovery and associated printers ", start);

            _initialized = true;
            mre.Set();
        }

        /// <summary>
        /// Static and never reset in the shown code, so once it is set, later waits return at once,
        /// even while a new Initialize is still running.
        /// </summary>
        static ManualResetEvent mre = new ManualResetEvent(false);

        // event handler for next button 
        public async Task NextButtonHandler()
        {
            // Does nothing once setup has been told to exit.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
				// Trigger waiting for data spinner
				await AsyncUiContext.Default.ExecuteOnUiThread(() => {
					WaitingForData = true;
				});

				// Wait for wifi discague whatever we need to request here
				await Task.Delay(10);

                    if (!_initialized)
                    {
						// Blocks the calling thread for up to 10 seconds while discovery runs.
						// After a timeout, navigation goes ahead anyway.
						mre.WaitOne(10000);
                    }

				// Reset waiting for data spinner
				await AsyncUiContext.Default.ExecuteOnUiThread(() => {
					WaitingForData = false;
				});

                // USB has the highest priority, then Ethernet. Any other state, including nothing
                // selected, goes to Wi-Fi.
                if (UsbSelected)
                {
                    _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
                    _oobeSetupHelper.GoToPage(PageId.OobeConnectionUsb, _oobeArgs);
                }
                else if (EthernetSelected)
                {
					_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
					_oobeSetupHelper.GoToPage(PageId.OobeConnectionEthernet, _oobeArgs);
                }
                else
                {
					// WiFi is default
					_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
					_oobeSetupHelper.GoToPage(PageId.OobeConnectionWifi, _oobeArgs);
                }
            }
        }

        //
        //  Navigate back to the previous page
        //
        public void BackButtonHandler()
        {
            _oobeSetupHelper.GoBack(_oobeArgs);
        }

        //
        //  This just brings up the cancel confirm overlay
        //
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        //
        //  User clicks on the 'i' at the far right side of the connection options
        //
        public void InfoButtonHandler()
        {
            DisplayInfoHelpOverlay = true;
        }

        //
        //  User clicks on the 'x' in the dialog for more connection help
        //
        public void InfoDismissHandler()
        {
            DisplayInfoHelpOverlay = false;
        }

        //
        //  This is called on CheckedChanged for any of the three RadioButton's to enable the ok/continue
        //  button once something has been selected.
        //
        public void RadioButtonCheckedHandler()
        {
            // The continue button shows only when at least one radio option is selected.
            if (EthernetSelected || UsbSelected || WifiSelected)
            {
                ShowOkButton = true;
            }
            else
            {
                ShowOkButton = false;
            }
        }

    }
}
