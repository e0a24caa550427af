/*
 * Drives an OOBE setup page that checks the host's connected network profiles and reads product
 * details from the current device. FirstTimeInit stores the setup helper and event args, and must
 * run before Initialize or the network checks, because both dereference that helper. Initialize
 * configures the shell title bar and starts product info retrieval in the background.
 * CheckNetworks calls GetCurrentNetworks, which writes the chosen SSID, encryption type and Wi-Fi
 * network info into the shared helper and sets the error flags the view binds to. Cancelling goes
 * through the overlay inherited from CancelPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Base class for OobeBaseUsbToNetworkView.  OobeBaseUsbToNetworkView is just that... a view.  this class is the base
    /// viewmodel so that OobeBaseUsbToNetworkView is platform/device agnostic.
    /// </summary>
    public class OobeBaseUsbToNetworkViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        IResourceInstance _resourceInstance;
        /// <summary>
        /// Protected, so derived pages use the same helper that FirstTimeInit stores here and in
        /// the base HelperObject.
        /// </summary>
        protected IOobeSetupHelper _oobeSetupHelper;
        private readonly ILogHelper _logger;
        OobeExtCommandEventArgs _oobeArgs;

        private bool _enableContinueButton;
        private bool _showInternetError;
        private bool _showNetworkError;
        /// <summary>
        /// Set when the adapter reports more than one connected profile.
        /// </summary>
        private bool _hasMultipleNetworks;

        public bool EnableContinueButton
        {
            get => _enableContinueButton;
            set => SetProperty(ref _enableContinueButton, value);
        }

        public bool ShowInternetError
        {
            get => _showInternetError;
            set => SetProperty(ref _showInternetError, value);

        }

        public bool ShowNetworkError
        {
            get => _showNetworkError;
            set => SetProperty(ref _showNetworkError, value);

        }

        /// <summary>
        /// Both dependencies are required; the setup helper is not available yet and arrives later
        /// through FirstTimeInit.
        /// </summary>
        public OobeBaseUsbToNetworkViewModel(PageId pageId, IDeviceManager deviceManager, ILogHelper logger)
            : base(pageId)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger)); 
            if (deviceManager == null) throw new ArgumentNullException(nameof(deviceManager));

            _deviceManager = deviceManager;
            _logger = logger;
        }

        //
        //  This needs men called once before Init
        //
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null) throw new ArgumentNullException(nameof(oobeArgs));

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            // The helper from the args is required. It is also assigned to the base HelperObject,
            // so the cancel overlay and navigation use this same helper.
            if (_oobeSetupHelper == null) throw new ArgumentNullException(nameof(_oobeSetupHelper));

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;

            // Get resources for this view
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        }

        //
        //  This just brings up the cancel confirm overlay
        //
        public void CancelButtonHandler()
        {
            // Only shows the overlay; the confirm and manual-install choices are handled by the
            // base class handlers.
            ShowCancelConfirmation = true;
        }

        public void Initialize()
        {
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation();
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton();

            // Product info is fetched without awaiting, so Initialize returns at once. Errors are
            // only logged, and the retry loop is bounded by a token that cancels after 10000 ms
            // (10 seconds). The using block disposes the token source only after GetProductInfo
            // finishes.
            Task.Run(async () =>
            {
                try
                {
                    using (var cts = new CancellationTokenSource(10000))
                    {
                        await GetProductInfo(_oobeSetupHelper.CurrentDevice, cts);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException("", ex);
                }

            });
        }

        /// <summary>
        /// Success enables Continue. On failure, the network error is raised only if
        /// GetCurrentNetworks has not already raised the internet error, so the two errors are not
        /// shown together.
        /// </summary>
        public async Task<bool> CheckNetworks()
        {
            var success = await GetCurrentNetworks();

            if (success)
            {
                EnableContinueButton = true;
            }
            else if(!ShowInternetError)
            {
                _logger?.LogInfo(LogLevel.Info, $"ShowNetworkError is setting as true : success:{success} ");
                ShowNetworkError = true;
            }

            return success;
        }

        /// <summary>
        /// Returns true whenever the adapter reports at least one connected profile. A non-beacon
        /// Wi-Fi profile becomes the connected SSID; otherwise the SSID is cleared and the
        /// connection is treated as possible Ethernet, which also returns true. It returns false
        /// only when there is no adapter or no profile, and both of those cases set
        /// ShowInternetError.
        /// </summary>
        public async Task<bool> GetCurrentNetworks()
        {
            var success = false;
            if (_oobeSetupHelper.WifiAdapter != null)
            {
                List<INetworkInfo> connectedProfiles = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();

                if (connectedProfiles != null && connectedProfiles.Count > 0)
                {
                    _logger?.LogInfo(LogLevel.Info, "GetConnectedProfiles : returned " + connectedProfiles.Count);
                    if(connectedProfiles.Count > 1)
                    {
                        _hasMultipleNetworks = true;
                    }

                    // The first Wi-Fi profile whose SSID is not a beacon network wins: for
                    // profiles [beacon Wi-Fi, other Wi-Fi], the second is chosen. Non-Wi-Fi
                    // profiles are skipped.
                    foreach (INetworkInfo network in connectedProfiles)
                    {
                        if(network.IsWifi)
                        {
                            // Preference for non-hpsetup wifi connections 
                            if (!HPSystemUtilities_Base.IsBeaconNetwork(network.Ssid))
                            {
                                _oobeSetupHelper.ConnectedSsid = network.Ssid;
                                _oobeSetupHelper.MappedEncryptionType = network.EncryptionType;
                                success = true;
                                break;
                            }
                        }
                    }

                    // Clears the SSID and encryption type so values from an earlier call do not
                    // remain in the shared helper.
                    if(!success)
                    {
                        _oobeSetupHelper.ConnectedSsid = string.Empty;
                        _oobeSetupHelper.MappedEncryptionType = WifiEncryptionType.None;
                    }
                    
                    if (!string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
                    {
                        _logger?.LogInfo(LogLevel.Info, "GetWifiConnectedSSID : local wifi is " + _oobeSetupHelper.ConnectedSsid);

                        // Get full wifi info
                        var wifiConnected = await _oobeSetupHelper.WifiAdapter.GetAvailableNetworksAsync(_oobeSetupHelper.ConnectedSsid);
                        // An exact SSID match supplies the full network info. If no returned
                        // network matches, ConnectedWifiNetworkInfo keeps its previous value.
                        foreach (var network in wifiConnected)
                        {
                            if (network.SSID == _oobeSetupHelper.ConnectedSsid)
                            {
                                _oobeSetupHelper.ConnectedWifiNetworkInfo = network;
                                break;
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
                    {
                        // When we are not connected to wifi.. check for ethernet connection 
                        _logger?.LogInfo(LogLevel.Info, "ConnectedSsid is null possibly Ethernet ");
                        // Network Interface requests for Ethernet get gathering down the line
                        success = true;
                    }
                }
                else
                {
                    _logger?.LogInfo(LogLevel.Info, $"Setiing ShowInternetError as true, no connectedNetworks found ");
                    ShowInternetError = true;
                }
            }
            else
            {
                _logger?.LogInfo(LogLevel.Info, $"Setiing ShowInternetError as true, wifiadpter null");
                ShowInternetError = true;
            }

            return success;
        }

        /// <summary>
        /// Request and fill out ProductInfo variables.
        /// </summary>
        private async Task<bool> GetProductInfo(DeviceDataContract device, CancellationTokenSource cts)
        {
            // A null device returns false before anything is logged or requested.
            if(device == null)
            {
                return false;
            }

            _logger?.LogEnter("GetProductInfo");

            bool success = false;
            bool productInfoSuccess = false;

            Jarvis.DeviceSvcs.Definitions.ProductInfoContainer setProductInfoContainer = null;

            // Retry loop 
            while (!success && !cts.IsCancellationRequested)
            {
                // Retries until the call reports success or the token is cancelled. Cancellation
                // is checked only between attempts, because the token is not passed to the call.
                // The callback captures the container read below.
                success = await _deviceManager.DeviceOperationService.GetProductInfo(device, (value) =>
                {
                    setProductInfoContainer = value;
                });

                // A successful call that delivered no container still ends the loop, but
                // productInfoSuccess stays false, so the method returns false.
                if (success && setProductInfoContainer != null)
                {
                    productInfoSuccess = true;
                    device.Uuid = setProductInfoContainer.Uuid;
                    device.SerialNumber = setProductInfoContainer.SerialNumber;
                    device.ModelName = setProductInfoContainer.ModelName;

                    // Possibly this is only produced for legacy legacy devices
                    if(string.IsNullOrEmpty(device.ModelSeriesName))
                    {
                        // The family name fills the series name only when the device has none.
                        device.ModelSeriesName = setProductInfoContainer.ModelNameFamily;
                    }

                    // Model seems to just be part of the name
                    if(!string.IsNullOrEmpty(device.ModelName) && 
                        !device.ModelName.StartsWith("IXVEVO ", StringComparison.OrdinalIgnoreCase) &&
                        !device.ModelName.StartsWith("Velvito", StringComparison.OrdinalIgnoreCase))
                    {
                        // For example, "Foo 5000" becomes "IXVEVO Foo 5000". Names that already
                        // start with "IXVEVO " or "Velvito", compared case-insensitively, are kept
                        // as they are.
                        device.ModelName = "IXVEVO " + device.ModelName;
                    }

                    if (!string.IsNullOrEmpty(device.ModelSeriesName) && 
                        !device.ModelSeriesName.StartsWith("IXVEVO ", StringComparison.OrdinalIgnoreCase) &&
                        !device.ModelSeriesName.StartsWith("Velvito", StringComparison.OrdinalIgnoreCase))
                    {
                        // The series name gets the same prefix rule as the model name.
                        device.ModelSeriesName = "IXVEVO " + device.ModelSeriesName;
                    }
                    _logger?.LogInfo(LogLevel.Trace, "SetupUtils::GetIpAddress calling GetProductInfo returned uuid:" + device.Uuid + " sn:" + device.SerialNumber + " md:" + device.ModelName + " modelSeries:" + device.ModelSeriesName);
                }
            }

            _logger?.LogExit("GetProductInfo");

            // True only if some attempt produced a container. Device fields are updated in place
            // on the passed DeviceDataContract, which is the helper's current device when called
            // from Initialize.
            return productInfoSuccess;
        }
    }
}
