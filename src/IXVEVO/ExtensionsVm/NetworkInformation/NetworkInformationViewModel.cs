/*
 * Builds the network-information page state for the printer selected in the device manager. Each
 * run of CollectNetworkInfoAsync first resets state through Initialize, then queries the device in
 * order: Wi-Fi power, NetApps data (Bonjour name, Wi-Fi Direct), IP settings per port, host name,
 * MAC address and the active Wi-Fi profile. Device calls report back through callbacks that write
 * into locals or fields, so each value is read only after its awaited call returns. A non-empty
 * device IP address selects a network path, which sorts connected ports into Wi-Fi or Ethernet
 * sections. Otherwise a USB path only reports which port kinds exist. Display text comes from the
 * NetworkInformation resource module through GetString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;

using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Runtime.CompilerServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using WifiPowerState = IXVEVO.Jarvis.DeviceSvcs.Definitions.PowerState;

namespace IXVEVO.ExtensionsVm.NetworkInformation
{
    public class NetworkInformationViewModel : BindableBase
    {

        /// <summary>
        /// Supplies the selected device (SelectedItem), the DeviceOperationService used for every
        /// query, and the logger most progress messages go to.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Looked up from the resource module registry at construction and may be null, in which
        /// case GetString returns its key unchanged.
        /// </summary>
        private readonly IResourceInstance _resourceInstance;

        /// <summary>
        /// Set true by Initialize when a device is selected and false at the end of
        /// CollectNetworkInfoAsync, so the view can show a busy state while the queries run.
        /// </summary>
        private bool _waitingForData;
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        /// <summary>
        /// Plain auto-property with no change notification; copied from the device manager's
        /// SelectedItem in Initialize and passed to every device query.
        /// </summary>
        public DeviceDataContract CurrentDevice
        {
            get;
            set;
        }

        private bool _showPrinterModelName;
        public bool ShowPrinterModelName
        {
            get { return _showPrinterModelName; }
            set { SetProperty(ref _showPrinterModelName, value); }
        }

        private bool _showEthernetSettings;
        public bool ShowEthernetSettings
        {
            get { return _showEthernetSettings; }
            set { SetProperty(ref _showEthernetSettings, value); }
        }

        private bool _showWifiDirectSettings;
        public bool ShowWifiDirectSettings
        {
            get { return _showWifiDirectSettings; }
            set { SetProperty(ref _showWifiDirectSettings, value); }
        }


        private bool _showWifiSettings;
        public bool ShowWifiSettings
        {
            get { return _showWifiSettings; }
            set { SetProperty(ref _showWifiSettings, value); }
        }

        private bool _showUSBConnection;
        public bool ShowUSBConnection
        {
            get { return _showUSBConnection; }
            set { SetProperty(ref _showUSBConnection, value); }
        }

        private bool _showBonjourNameWifi;
        public bool ShowBonjourNameWifi
        {
            get { return _showBonjourNameWifi; }
            set { SetProperty(ref _showBonjourNameWifi, value); }
        }

        private bool _showBonjourNameEthernet;
        public bool ShowBonjourNameEthernet
        {
            get { return _showBonjourNameEthernet; }
            set { SetProperty(ref _showBonjourNameEthernet, value); }
        }

        private bool _showWifiDirectPassPhrase;
        public bool ShowWifiDirectPassPhrase
        {
            get { return _showWifiDirectPassPhrase; }
            set { SetProperty(ref _showWifiDirectPassPhrase, value); }
        }

        private bool _showWifiOnOff;
        public bool ShowWifiOnOff
        {
            get { return _showWifiOnOff; }
            set { SetProperty(ref _showWifiOnOff, value); }
        }

        /// <summary>
        /// Set true only when the NetApps query fails and the device's LEDM support state is not
        /// Good; in that case no IP, host, MAC or port data is collected.
        /// </summary>
        private bool _showInfoNotAvailable;
        public bool ShowInfoNotAvailable
        {
            get
            {
                return _showInfoNotAvailable;
            }
            set
            {
                SetProperty(ref _showInfoNotAvailable, value);
            }
        }

        private string _ipAddress;
        public string IpAddress
        {
            get { return _ipAddress; }
            set { SetProperty(ref _ipAddress, value); }
        }

        private string _hostName;
        public string HostName
        {
            get { return _hostName; }
            set { SetProperty(ref _hostName, value); }
        }

        private string _macAddress;
        public string MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value); }
        }

        private string _wifiNetworkStatus;
        public string WifiNetworkStatus
        {
            get { return _wifiNetworkStatus; }
            set { SetProperty(ref _wifiNetworkStatus, value); }
        }

        /// <summary>
        /// Set from the Wi-Fi power query to the localized On or Off text; when the state is
        /// Unknown it is left as is and ShowWifiOnOff is set false instead.
        /// </summary>
        private string _wifiOnOff;
        public string WifiOnOff
        {
            get { return _wifiOnOff; }
            set { SetProperty(ref _wifiOnOff, value); }
        }

        private string _ethernetNetworkStatus;
        public string EthernetNetworkStatus
        {
            get { return _ethernetNetworkStatus; }
            set { SetProperty(ref _ethernetNetworkStatus, value); }
        }

        private string _usbStatus;
        public string USBStatus
        {
            get { return _usbStatus; }
            set { SetProperty(ref _usbStatus, value); }
        }

        private string _wifiDirectOnOff;
        public string WifiDirectOnOff
        {
            get { return _wifiDirectOnOff; }
            set { SetProperty(ref _wifiDirectOnOff, value); }
        }

        private string _wifiDirectSecurity;
        public string WifiDirectSecurity
        {
            get { return _wifiDirectSecurity; }
            set { SetProperty(ref _wifiDirectSecurity, value); }
        }

        private string _wifiDirectPassPhrase;
        public string WifiDirectPassPhrase
        {
            get { return _wifiDirectPassPhrase; }
            set { SetProperty(ref _wifiDirectPassPhrase, value); }
        }

        private string _wifiDirectNetworkName;
        public string WifiDirectNetworkName
        {
            get { return _wifiDirectNetworkName; }
            set { SetProperty(ref _wifiDirectNetworkName, value); }
        }

        private string _wifiNetworkName;
        public string WifiNetworkName
        {
            get { return _wifiNetworkName; }
            set { SetProperty(ref _wifiNetworkName, value); }
        }

        private string _ethernetNetworkName;
        public string EthernetNetworkName
        {
            get { return _ethernetNetworkName; }
            set { SetProperty(ref _ethernetNetworkName, value); }
        }

        private string _bonjourName;
        public string BonjourName
        {
            get { return _bonjourName; }
            set { SetProperty(ref _bonjourName, value); }
        }

        private bool _showSSIDMatchErrorDialog;
        public bool ShowSSIDMatchErrorDialog
        {
            get { return _showSSIDMatchErrorDialog; }
            // Raises OnPropertyChanged only when the value actually changes, so assigning the same
            // value again sends no notification.
            set { if (_showSSIDMatchErrorDialog != value) { _showSSIDMatchErrorDialog = value; OnPropertyChanged(); } }
        }

        private bool _networkSharingChecked;
        public bool NetworkSharingChecked
        {
            get { return _networkSharingChecked; }

            set { SetProperty(ref _networkSharingChecked, value); }
        }

        public bool SSIDMatch
        {
            get;
            set;
        }

        /// <summary>
        /// Record whether any Wired/TrustedWired or Wifi/WifiDirectMode2 port was seen in the IP
        /// settings; reset in Initialize and used to choose between NotConnected and NotSupported
        /// text.
        /// </summary>
        private bool _ethernetSupported;
        private bool _wifiSupported;

        private ILogHelper _logger;
        /// <summary>
        /// Filled by the GetIPSettings callback and null until that callback runs; both port loops
        /// accept a null or empty list and then do nothing.
        /// </summary>
        List<IPSettings> _setIpSettingsList;
        /// <summary>
        /// Filled by the GetActiveWifiProfile callback; UpdateWirelessDisplayInfo reads its SSID
        /// and is only called once it is non-null with a non-empty SSID.
        /// </summary>
        private WifiProfileSettings _setWifiProfileSettingsFromDevice;

        /// <summary>
        /// Both arguments must be non-null or ArgumentNullException is thrown, with logger checked
        /// first. Initialize runs last so the page's flags already match the selected device before
        /// any query.
        /// </summary>
        public NetworkInformationViewModel(IDeviceManager deviceManager, ILogHelper logger = null) : base(PageId.NetworkInformation, PageId.PrinterInfoMaster)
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

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.NetworkInformation);

            Initialize();

        }

        /// <summary>
        /// Always returns false and changes no state.
        /// </summary>
        public bool NextButtonHandler()
        {
            return false;
        }

        /// <summary>
        /// Runs the whole query sequence for the selected device and updates the bindable
        /// properties as it goes. Initialize runs first, so a changed selection is picked up and
        /// old results are cleared; with no device the method only sets WaitingForData to false.
        /// Later steps depend on values earlier ones set, so the order of the queries matters.
        /// </summary>
        public async Task CollectNetworkInfoAsync()
        {
            Initialize();
            bool success;
            if (CurrentDevice != null)
            {
                // Stays Unknown if the callback never fires; Unknown hides the Wi-Fi on/off row
                // and keeps every Wi-Fi port out of the Wi-Fi branch of the port loop below.
                WifiPowerState setWifiPowerState = WifiPowerState.Unknown;
                bool setWifiAdminDisabled = false;
                success = false;
                // Only OperationCanceledException is caught and logged here, and the run then
                // continues with whatever the callbacks already set. Any other exception escapes
                // the method.
                try
                {
                    success = await _deviceManager.DeviceOperationService.GetWifiPowerStateAndWifiAdminDisabledState(CurrentDevice, value =>
                    {
                        setWifiPowerState = value;
                    },
                    value =>
                    {
                        setWifiAdminDisabled = value;
                    });

                    if (setWifiPowerState == WifiPowerState.Unknown)
                    {
                        ShowWifiOnOff = false;
                    }
                    else if (setWifiPowerState == WifiPowerState.On)
                    {
                        WifiOnOff = GetString("On/Text");
                    }
                    else
                    {
                        WifiOnOff = GetString("Off/Text");
                    }

                    _deviceManager.Logger?.LogInfo(LogLevel.Normal, "WifiOnOff is set to " + WifiOnOff);
                }
                catch (OperationCanceledException ex)
                {
                    _logger?.LogException("", ex);
                }

                NetAppsInfoContainer _setNetAppsInfo = null;

                // The callback stores the result in a local; the Bonjour name and Wi-Fi Direct
                // state are read from it only when the call reports success.
                success = await _deviceManager.DeviceOperationService.GetNetAppsInfo(
                    CurrentDevice,
                    value => { _setNetAppsInfo = value; });
                // Goes to the not-available view only when both the query failed and LEDM support
                // is not Good. A failed query with Good support still goes on to the IP settings,
                // just without the Bonjour name and Wi-Fi Direct text.
                if (!success && CurrentDevice.LedmSupportState != SupportState.Good)
                {
                    ShowInfoNotAvailable = true;
                    _deviceManager.Logger?.LogInfo(LogLevel.Normal, "ShowInfoNotAvailable is set to true");
                }
                else
                {
                    //we still need netappsinfo for bonjour name and BasicAuthRequired flag.
                    if (success)
                    {
                        // An empty Bonjour name leaves BonjourName null, which later keeps both
                        // Bonjour rows hidden.
                        if (!String.IsNullOrEmpty(_setNetAppsInfo.BonjourName))
                        {
                            BonjourName = _setNetAppsInfo.BonjourName;
                            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "BonjourName is set to " + BonjourName);
                        }

                        // Any value other than Enable shows Off.
                        if (_setNetAppsInfo.WifiDirectPrintEnabled == EnableDisableEnum.Enable)
                        {
                            WifiDirectOnOff = GetString("On/Text");
                        }
                        else
                        {
                            WifiDirectOnOff = GetString("Off/Text");
                        }

                    }

                    // Asks for all four port kinds in one call. The success flag is overwritten by
                    // later calls and not checked, so a failure shows up only as a null or empty
                    // list.
                    List<ConnectivityPortType> ports = new List<ConnectivityPortType>();
                    ports.Add(ConnectivityPortType.WifiDirectMode2);
                    ports.Add(ConnectivityPortType.Wifi);
                    ports.Add(ConnectivityPortType.Wired);
                    ports.Add(ConnectivityPortType.TrustedWired);
                    success = await _deviceManager.DeviceOperationService.GetIPSettings(
                        CurrentDevice,
                        ports,
                        value =>
                        {
                            _setIpSettingsList = value;
                        });

                    // A non-empty IP address selects the network path; an empty one selects the
                    // USB path below.
                    if (!String.IsNullOrEmpty(CurrentDevice.IpAddress))
                    {
                        IpAddress = CurrentDevice.IpAddress;
                        ShowUSBConnection = false;
                        // The callback is empty; the host name is read afterwards from
                        // CurrentDevice.HostName, and an empty one leaves HostName null from
                        // Initialize.
                        await _deviceManager.DeviceOperationService.GetHostName(CurrentDevice, value =>
                        {
                        });
                        if (!string.IsNullOrEmpty(CurrentDevice.HostName))
                        {
                            HostName = CurrentDevice.HostName;
                        }
                        await _deviceManager.DeviceOperationService.GetMacAddress(CurrentDevice);
                        // Only a 12-character MAC is formatted; any other length leaves MacAddress
                        // null.
                        if (!String.IsNullOrEmpty(CurrentDevice?.MacAddress) && CurrentDevice.MacAddress.Length == 12)
                        {
                            MacAddress = FormatMacAddress(CurrentDevice.MacAddress);
                        }
                        _deviceManager.Logger?.LogInfo(LogLevel.Normal, "IpAddress:" + IpAddress + " MacAddress: " + MacAddress + " HostName: " + HostName);

                        if (_setIpSettingsList != null && _setIpSettingsList.Count > 0)
                        {
                            // Only connected entries can make a section visible. Example: a
                            // connected Wifi entry with power On and a non-Wi-Fi Direct address
                            // loads the active profile and, given an SSID, shows the Wi-Fi
                            // section; a connected Wired entry shows Ethernet.
                            foreach (IPSettings setting in _setIpSettingsList)
                            {
                                if (setting != null && setting.IsConnected)
                                {
                                    // Wi-Fi ports count as Wi-Fi only when the power state is On;
                                    // otherwise they fall to the else branch below.
                                    if ((setting.ConnectivityPort == ConnectivityPortType.Wifi || setting.ConnectivityPort == ConnectivityPortType.WifiDirectMode2)
                                        && setWifiPowerState == WifiPowerState.On)
                                    {
                                        // SSID is available on wifi port only.
                                        if (!IsWifiDirectPort(setting))
                                        {
                                            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "not IsWifiDirectPort " + setting?.IPv4Settings?.IPv4Address?.IPv4Address);
                                            // Runs again for each qualifying port, so a later
                                            // profile replaces an earlier one; _wifiSupported is
                                            // set even when no SSID comes back.
                                            success = await _deviceManager.DeviceOperationService.GetActiveWifiProfile(CurrentDevice,
                                            value =>
                                            {
                                                _setWifiProfileSettingsFromDevice = value;
                                            });
                                            _wifiSupported = true;
                                            if (_setWifiProfileSettingsFromDevice != null && !string.IsNullOrEmpty(_setWifiProfileSettingsFromDevice.SSID))
                                            {
                                                UpdateWirelessDisplayInfo();
                                            }
                                        }
                                        else
                                        {
                                            // A Wi-Fi Direct address is only logged; it neither
                                            // marks Wi-Fi as supported nor shows any section.
                                            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "IsWifiDirectPort " + setting?.IPv4Settings?.IPv4Address?.IPv4Address);
                                        }
                                    }
                                    else
                                    {
                                        // Every other connected port lands here, which also covers
                                        // a Wifi or WifiDirectMode2 port when the power state is
                                        // not On.
                                        _ethernetSupported = true;
                                        UpdateEthernetDisplayInfo();
                                    }
                                }
                                else
                                {
                                    // This branch also runs for null entries, which are skipped
                                    // by the null check below.
                                    if (setting != null && (setting.ConnectivityPort == ConnectivityPortType.Wired || setting.ConnectivityPort == ConnectivityPortType.TrustedWired))
                                    {
                                        _ethernetSupported = true;
                                    }
                                }
                            }

                            // Fills in text for the section that was not shown. The checks run in
                            // order, so when Wi-Fi is shown and no wired port was seen, the first
                            // and third both match and NotConnected is what remains. When neither
                            // section is shown, none match and both statuses stay null.
                            if (ShowWifiSettings && !_ethernetSupported)
                            {
                                EthernetNetworkStatus = GetString("NotSupported/Text");
                            }
                            if (!ShowWifiSettings && ShowEthernetSettings)
                            {
                                WifiNetworkStatus = GetString("NotConnected/Text");
                            }
                            if (ShowWifiSettings && !ShowEthernetSettings)
                            {
                                EthernetNetworkStatus = GetString("NotConnected/Text");
                            }

                        }

                        _deviceManager.Logger?.LogInfo(LogLevel.Normal, "ShowUSBConnection: "
                            + ShowUSBConnection
                            + " WifiNetworkStatus:" + WifiNetworkStatus
                            + " EthernetNetworkStatus:" + EthernetNetworkStatus);
                    }
                    else
                    {
                        // With no IP address and no USB link, nothing is shown apart from the log
                        // entry below.
                        if (CurrentDevice.IsUsbConnected)
                        {
                            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "IsUsbConnected true");
                            ShowUSBConnection = true;
                            // Set here, then always overwritten below by the support-based Wi-Fi
                            // status.
                            WifiNetworkStatus = GetString("NotConnected/Text");

                            // The USB status follows the device's online flag.
                            if (CurrentDevice.IsOnline)
                            {
                                USBStatus = GetString("Connected/Text");
                            }
                            else
                            {
                                USBStatus = GetString("NotConnected/Text");
                            }

                            if (_setIpSettingsList != null && _setIpSettingsList.Count > 0)
                            {
                                // Port kinds only mark support here. With no IP address, each
                                // supported section is reported NotConnected and the others
                                // NotSupported.
                                foreach (IPSettings setting in _setIpSettingsList)
                                {
                                    // Null entries are skipped, and connection state is ignored.
                                    if (setting == null)
                                    {
                                        continue;
                                    }
                                    if (setting.ConnectivityPort == ConnectivityPortType.Wired || setting.ConnectivityPort == ConnectivityPortType.TrustedWired)
                                    {
                                        _ethernetSupported = true;
                                    }
                                    if (setting.ConnectivityPort == ConnectivityPortType.Wifi || setting.ConnectivityPort == ConnectivityPortType.WifiDirectMode2)
                                    {
                                        _wifiSupported = true;
                                    }
                                }
                            }
                            if (_ethernetSupported)
                            {
                                EthernetNetworkStatus = GetString("NotConnected/Text");
                            }
                            else
                            {
                                EthernetNetworkStatus = GetString("NotSupported/Text");
                            }
                            if (_wifiSupported)
                            {
                                WifiNetworkStatus = GetString("NotConnected/Text");
                            }
                            else
                            {
                                WifiNetworkStatus = GetString("NotSupported/Text");
                            }
                        }
                        _deviceManager.Logger?.LogInfo(LogLevel.Normal, "ShowUSBConnection: "
                            + ShowUSBConnection
                            + " WifiNetworkStatus:" + WifiNetworkStatus
                            + " EthernetNetworkStatus:" + EthernetNetworkStatus);
                    }
                }
            }
            // Reached on every path that does not throw, including when no device is selected; an
            // exception from one of the unguarded awaits leaves WaitingForData true.
            WaitingForData = false;
        }

        /// <summary>
        /// Must run after the NetApps step so BonjourName is already known, and requires
        /// _setWifiProfileSettingsFromDevice to be non-null, which the caller checks. It never sets
        /// ShowBonjourNameWifi back to false; Initialize does that.
        /// </summary>
        private void UpdateWirelessDisplayInfo()
        {

            WifiNetworkStatus = GetString("Connected/Text");
            WifiNetworkName = _setWifiProfileSettingsFromDevice.SSID;

            if (!string.IsNullOrWhiteSpace(BonjourName))
            {
                ShowBonjourNameWifi = true;
            }
            ShowWifiSettings = true;
            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "ShowBonjourNameWifi: " + ShowBonjourNameWifi
                + " ShowWifiSettings:" + ShowWifiSettings
            + " WifiNetworkName:" + WifiNetworkName);
        }

        /// <summary>
        /// Called once per connected non-Wi-Fi port, so repeated calls set the same values again;
        /// the Bonjour row depends on BonjourName set earlier from NetApps.
        /// </summary>
        private void UpdateEthernetDisplayInfo()
        {
            EthernetNetworkStatus = GetString("Connected/Text");
            if (!string.IsNullOrWhiteSpace(BonjourName))
            {
                ShowBonjourNameEthernet = true;
            }
            ShowEthernetSettings = true;
            _deviceManager.Logger?.LogInfo(LogLevel.Normal, "ShowEthernetSettings: " + ShowEthernetSettings
                + " ShowBonjourNameEthernet:" + ShowBonjourNameEthernet
                + " BonjourName:" + BonjourName);
        }

        /// <summary>
        /// Returns the localized text for a resource key such as "On/Text", or the key itself when
        /// no resource instance was registered.
        /// </summary>
        public string GetString(string id)
        {
            return _resourceInstance != null ? _resourceInstance.GetString(id) : id;
        }

        /// <summary>
        /// Identifies the Wi-Fi Direct interface only by an exact match of its IPv4 address string
        /// against the fixed value below; missing settings at any level, or any other address, give
        /// false.
        /// </summary>
        private bool IsWifiDirectPort(IPSettings setting)
        {
            bool isWifiDirectPort = false;

            if (setting != null
                && setting.IPv4Settings != null
                && setting.IPv4Settings.IPv4Address != null
                && !string.IsNullOrEmpty(setting.IPv4Settings.IPv4Address.IPv4Address)
                && setting.IPv4Settings.IPv4Address.IPv4Address == "192.168.223.1")
            {
                isWifiDirectPort = true;
            }
            return isWifiDirectPort;
        }


        /// <summary>
        /// Resets per-collection state so that results from a previously selected printer do not
        /// leak into this one. The text properties such as IpAddress, HostName, MacAddress and the
        /// statuses, and BonjourName, are cleared here as well.
        /// </summary>
        private void Initialize()
        {
            // With nothing selected, nothing is reset: CurrentDevice keeps its earlier value and
            // WaitingForData is left unchanged.
            if (_deviceManager.SelectedItem != null)
            {
                CurrentDevice = _deviceManager.SelectedItem;
                WaitingForData = true;
                ShowEthernetSettings = false;
                ShowWifiDirectSettings = false;
                ShowWifiSettings = false;
                ShowBonjourNameEthernet = false;
                ShowBonjourNameWifi = false;
                ShowInfoNotAvailable = false;
                _setIpSettingsList = null;
                _setWifiProfileSettingsFromDevice = null;
                _ethernetSupported = false;
                _wifiSupported = false;
                IpAddress = null;
                HostName = null;
                MacAddress = null;
                BonjourName = null;
                WifiNetworkStatus = null;
                EthernetNetworkStatus = null;
                USBStatus = null;
            }
        }


        /// <summary>
        /// Turns a MAC string into dash-separated pairs by inserting five dashes, starting from the
        /// right. Example: "AABBCCDDEEFF" gets dashes at 10, 8, 6, 4 and 2, giving
        /// "AA-BB-CC-DD-EE-FF". Input must be non-null and at least 10 characters long; shorter
        /// input gives Insert a negative index and throws ArgumentOutOfRangeException.
        /// CollectNetworkInfoAsync only passes 12-character values.
        /// </summary>
        public static string FormatMacAddress(string macAddress)
        {
            string formattedMacAddress = macAddress;
            // Working from the right end means each insert leaves the positions still to be filled
            // unchanged.
            int i = macAddress.Length - 2, count = 0;
            while (count < 5)
            {
                formattedMacAddress = formattedMacAddress.Insert(i, "-");
                i -= 2;
                count++;
            }

            return formattedMacAddress;
        }

    }
}
