using System;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    ///<summary>
    ///Class for view model of OobeUSBToWifiRecommend
    ///</summary>
    public class OobeUSBToWifiRecommendViewModel : CancelPageViewModel
    {
        #region fields
        /// <summary>
        /// The device manager reference
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        
        /// <summary>
        /// Holds the reference to the resource instance for text rendering.
        /// </summary>
        private IResourceInstance _resourceInstance;
        
        /// <summary>
        /// The oobe setup helper reference
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;

        /// <summary>
        /// Logging reference 
        /// </summary>
        private ILogHelper _logger;

        //The Not now button
        private bool _showNotNowButton;

        private OobeExtCommandEventArgs _oobeArgs;

        #endregion fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OobeUSBToWifiRecommendViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">DeviceManager reference</param>
        /// <param name="logger">Logging reference</param>
        /// <exception cref="ArgumentNullException">if one of the params is undefined</exception>
        public OobeUSBToWifiRecommendViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeUsbToWifiRecommend)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            _deviceManager = deviceManager;
            _logger = logger;
        }
        #endregion Constructor
        ///<summary>
        ///Boolean to show notnow option for not now button
        ///</summary>
        public bool ShowNotNowButton
        {
            get { return _showNotNowButton; }
            set{ this.SetProperty(ref _showNotNowButton, value); }
        }
        
        /// <summary>
        /// Performs the first time initialization of viewmodel
        /// </summary>
        /// <param name="oobeArgs">Oobe Arguments</param>
        /// <exception cref="ArgumentNullException">oobeArgs can't be null</exception>
        /// <exception cref="ArgumentNullException">_oobeSetupHelper can't be null</exception>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;

            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            this.ExtensionEventArgs = _oobeArgs;
            this.HelperObject = _oobeSetupHelper;
            this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        /// <summary>
        /// Initializes the OobeUSBToWifiRecommendViewModel.
        /// </summary>
        public void Initialize()
        {
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            // Hidden Not Now button if call is made from banner
            if (_oobeSetupHelper.LaunchContext == "USBToWifiBanner" ||  _oobeSetupHelper.LaunchContext == "PrinterSettings")
            {
                ShowNotNowButton = false;
            }
            else
            {
                ShowNotNowButton = true;
            }
        }

        #region Button Handlers

        ///<summary>
        ///Cancel button handler
        /// </summary>
        public async void CancelButtonHandler()
        {
            await this.UpdateAssociatedStatus();
            this.ShowCancelConfirmation = true;
        }

        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                // Marks the connection as temporary USB moving to Wi-Fi before any navigation,
                // even when no USB device is found.
                _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.TempUsb;
                _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbToWifi;

                // Without a USB-connected current device, the mode is still set but the page does
                // not change.
                if (_oobeSetupHelper.CurrentDevice !=null && _oobeSetupHelper.CurrentDevice.IsUsbConnected)
                {
                    // The network page needs both the SSID and its network info; if either is
                    // missing, the user picks a network first.
                    if (!string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid) && _oobeSetupHelper.ConnectedWifiNetworkInfo != null)
                    {
                        _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);
                    }
                    else
                    {
                        _oobeSetupHelper.GoToPage(PageId.OobeUsbSowSelectWifiNetwork, _oobeArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Nots the now button handler.
        /// </summary>
        public void NotNowButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                // Choosing Not Now keeps a plain USB connection.
                _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;

                if (_oobeSetupHelper.CurrentDevice != null && _oobeSetupHelper.CurrentDevice.IsUsbConnected)
                {
                    // When no session can be created, the state is marked as a USB failure and the
                    // wizard returns home.
                    if (_oobeSetupHelper.CanCreateOwsSession)
                    {
                        _oobeSetupHelper.GoToPage(PageId.OobeStartOws, _oobeArgs);
                    }
                    else
                    {
                        _oobeSetupHelper.CurrentState = OobeProgressStates.OwsFailUsb;
                        _oobeSetupHelper.GoHome(_oobeArgs);
                    }
                }
            }
        }

        #endregion Button Handlers
    }
}
