using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// View model for choosing one of the printer's Wi-Fi networks while connected by USB. The
    /// chosen SSID is stored on the shared helper for later pages.
    /// </summary>
    public class OobeUsbSowSelectWifiNetworkViewModel : CancelPageViewModel
    {
        #region fields

        private readonly IDeviceManager _deviceManager;

        private IResourceInstance _resourceInstance;

        private IOobeSetupHelper _oobeSetupHelper;

        private ILogHelper _logger;

        private OobeExtCommandEventArgs _oobeArgs;

        private string _printerDisplayName;

        private WifiNetworkInfo _selectedWifiNetwork;

        private bool _waitingForData;

        private bool _wifiNetworkSelected;

        private bool _selectWirelessNetwork;

        private bool _noWirelessNetworkFound;

        private bool _searchingForWifiNetworks;

        private ObservableCollection<IWifiNetworkInfo> _wirelessNetworksSource = new ObservableCollection<IWifiNetworkInfo>();

        #endregion fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OobeUsbSowSelectWifiNetworkViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">DeviceManager reference</param>
        /// <param name="logger">Logging reference</param>
        /// <exception cref="ArgumentNullException">if one of the params is undefined</exception>
        public OobeUsbSowSelectWifiNetworkViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeUsbSowSelectWifiNetwork)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            this._deviceManager = deviceManager;
            this._logger = logger;
        }

        #endregion Constructor

        #region properties

        public string PrinterDisplayName
        {
            get
            {
              // The getter recomputes on every read, preferring the discovered printer, then the
              // current device, then the network printer name. Any value set earlier is
              // overwritten on the next read.
              if (_oobeSetupHelper.DiscoveredPrinterInfo != null)
                {
                    _printerDisplayName = _oobeSetupHelper.DiscoveredPrinterInfo.DisplayName;
                }
                else if (_oobeSetupHelper.CurrentDevice != null)
                {
                    _printerDisplayName = _oobeSetupHelper.CurrentDevice.DisplayName;
                }
                else
                {
                    _printerDisplayName = _oobeSetupHelper.NetworkPrinterDisplayName;
                }
                return _printerDisplayName;
            }

            set { SetProperty(ref _printerDisplayName, value); }
        }

        /// <summary>
        /// Gets or sets the collection for the wireless network list presented as a source to the
        /// ListView control. CollectionView's ItemsSource property requires a bindable
        /// ObservableCollection type
        /// </summary>
        public ObservableCollection<IWifiNetworkInfo> WirelessNetworksSource
        {
            get { return _wirelessNetworksSource; }
            set { SetProperty(ref _wirelessNetworksSource, value); }
        }

        // Selected Wifi netwoerk
        public WifiNetworkInfo SelectedWifiNetwork
        {
            get { return _selectedWifiNetwork; }
            set { this.SetProperty(ref _selectedWifiNetwork, value); }
        }

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { this.SetProperty(ref _waitingForData, value); }
        }

        public bool WifiNetworkSelected
        {
            get { return _wifiNetworkSelected; }
            set { this.SetProperty(ref _wifiNetworkSelected, value); }
        }

        public bool SelectWirelessNetwork
        {
            get { return _selectWirelessNetwork; }
            set { this.SetProperty(ref _selectWirelessNetwork, value); }
        }

        public bool SearchingForWifiNetworks
        {
            get { return _searchingForWifiNetworks; }
            set { this.SetProperty(ref _searchingForWifiNetworks, value); }
        }

        public bool NoWirelessNetworkFound
        {
            get { return _noWirelessNetworkFound; }
            set { this.SetProperty(ref _noWirelessNetworkFound, value); }
        }
        #endregion properties

        #region methods

        /// <summary>
        /// Performs the first time viewModle initialization
        /// </summary>
        /// <param name="oobeArgs">The oobe arguments.</param>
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
        /// Initializes the WirelessNetwork view's title bar and default values
        /// </summary>
        public async Task Initialize()
        {
            // Sets this all true as a state every time this view is visited in the OOBE flow.
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
            ShowCancelConfirmation = false;

            // This is the default states of the elements on the page. On clean boot or initial
            // visit to this page, show the WaitingForData busy ring, SearchingForWifiNetworks label,
            // and disable the Next button. Only the Cancel button is available.
            SearchingForWifiNetworks = true;
            // These flags are also reset inside PopulateWifiNetworksFromPrinter; setting them here
            // updates the page before the first await.
            WaitingForData = true;

            // Disable Next button and enable Select Another Wifi Network button
            SearchingForWifiNetworks = true;
            WifiNetworkSelected = false;
            SelectWirelessNetwork = false;
            NoWirelessNetworkFound = false;

            // Initialize completes only after the scan finishes, including every retry.
            await PopulateWifiNetworksFromPrinter();
        }

        #region Button Handlers

        /// <summary>
        /// Cancels the button handler.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await this.UpdateAssociatedStatus();
            this.ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Nexts the button handler.
        /// </summary>
        public void NextButtonHandler()
        {
            // Needs an SSID already stored on the helper, which SelectedWifiNetworkHandler sets.
            // Without one, Next does nothing.
            if (!_oobeSetupHelper.ExitOobeSetup && !string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
            {
                _oobeSetupHelper.UserSelectedWifi = true;
                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);
            }
        }

        /// <summary>
        /// Wifis the network selected handler.
        /// </summary>
        /// <param name="selectedWifiNetwork">The selected wifi network.</param>
        public void SelectedWifiNetworkHandler(IWifiNetworkInfo selectedWifiNetwork)
        {
            // A network with an empty SSID is ignored and the earlier selection stays. A null
            // argument throws here.
            if (!string.IsNullOrEmpty(selectedWifiNetwork.SSID))
            {
                WifiNetworkSelected = true;

                // The SSID and the full network info are stored together; the recommend page
                // checks both before skipping selection.
                _oobeSetupHelper.ConnectedSsid = selectedWifiNetwork.SSID;
                _oobeSetupHelper.ConnectedWifiNetworkInfo = selectedWifiNetwork;
            }
        }

        /// <summary>
        /// Refreshes the button handler.
        /// </summary>
        public async Task RefreshButtonHandler()
        {
            _logger?.LogEnter("RefreshButtonHandler GetWifiNetworks");
            await PopulateWifiNetworksFromPrinter();
            _logger?.LogExit("RefreshButtonHandler GetWifiNetworks");
        }

        private async Task PopulateWifiNetworksFromPrinter()
        {
           bool result = false;

            WifiNetworkSelected = false;
            SelectWirelessNetwork = false;
            NoWirelessNetworkFound = false;
            SearchingForWifiNetworks = true;
            WaitingForData = true;

            // The list is cleared before the CurrentDevice check. With no current device it stays
            // empty, and the busy flags are cleared and the no-network state is shown.
            WirelessNetworksSource.Clear();
            if (_oobeSetupHelper.CurrentDevice != null)
            {
                // At most 10 calls, made back to back with no delay between them.
                int retryAttempts = 10;
                List<IWifiNetworkInfo> listWifiNetworks = new List<IWifiNetworkInfo>();
                bool done = false;

                // When we terminate all SERP WLAN services, it takes a
                // while for the device to respond, so cycle through up to
                // 10 retry attempts.
                while (!done && retryAttempts > 0)
                {
                    // The callback appends into one list that is not cleared between attempts, so
                    // an attempt that adds entries but returns false leaves them for the next one.
                    result = await _deviceManager.DeviceOperationService
                        .GetWifiNetworks((DeviceDataContract)_oobeSetupHelper.CurrentDevice, (List<IWifiNetworkInfo> value) =>
                            {
                                listWifiNetworks.AddRange(value);
                            });

                    // Make sure we are getting a populated WLAN list
                    if (result && listWifiNetworks != null && listWifiNetworks.Count > 0)
                    {
                        done = true;
                        break;
                    }

                    retryAttempts--;

                }

                // Cleared after the loop whether or not a network was found.
                WaitingForData = false;
                SearchingForWifiNetworks = false;

                // Files with duplicate SSIDs are removed in the Serp Service
                if (result && listWifiNetworks != null && listWifiNetworks.Count > 0)
                {
                    foreach (var item in listWifiNetworks)
                    {
                        WirelessNetworksSource.Add(item);
                    }
                }

                // Once ListView has data, enable touchbile controls...
                if (WirelessNetworksSource != null && WirelessNetworksSource.Count > 0)
                {
                    SelectWirelessNetwork = true;
                }
                else
                {
                    // An empty result shows the no-network state and clears any earlier selection
                    // flag; the SSID stored on the helper is left as it was.
                    SelectWirelessNetwork = false;
                    WifiNetworkSelected = false;
                    NoWirelessNetworkFound = true;
                }
            }
            else
            {
                WaitingForData = false;
                SearchingForWifiNetworks = false;
                NoWirelessNetworkFound = true;
            }
        }

        #endregion Button Handlers

        #endregion methods

    }

}
