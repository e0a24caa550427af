using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Foundation;
using IXVEVO.CoreVm;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication;
using IXVEVO.SetupUtils.Abstractions;
using MacPSDrBindingLib;

namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// The state of one run of the setup wizard, shared by its pages through
    /// OobeExtCommandEventArgs: the printer being set up, the network chosen for it and how far the
    /// setup got. It moves between the pages through the shell title bar and installs the printer's
    /// print queue through the diagnostics service.
    /// </summary>
    public class OobeSetupHelper : IOobeSetupHelper
    {
        /// <summary>
        /// The steps of the connection page; the error states come after the steps they fail.
        /// </summary>
        public enum ConnectionPageStates
        {
            Start,
            ConnectingToPrinter,
            GettingWifiNetworks,
            SettingActiveProfile,
            SettingBleWifiConfig,
            ObtainingIpAddress,
            Disconnecting,
            ErrorConnectingToPrinter,
            ErrorGettingWifiNetworks,
            ErrorSettingActiveProfile,
            ErrorSettingBleWifiConfig,
            ErrorObtainingIpAddress,
            ErrorDisconnecting,
            End
        }

        /// <summary>
        /// The first print document the online setup downloads into the storage folder.
        /// </summary>
        private const string FirstPrintFileName = "FirstPrint.pdf";

        private OobeProgressStates _currentState;

        public OobeSetupHelper(IShellTitleBar shellTitleBar, IDeviceManager deviceManager, IConnectionHelper connectionHelper, IWifiAdapter wifiAdapter,
            ISetupUtils setupUtils, IHPDiagnostics diagnostics, IHPFileSystem hpFileSystem, ILogHelper logger)
        {
            ShellTitleBar = shellTitleBar ?? throw new ArgumentNullException(nameof(shellTitleBar));
            DeviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            ConnectionHelper = connectionHelper;
            WifiAdapter = wifiAdapter;
            SetupUtils = setupUtils;
            Diagnostics = diagnostics;
            HpFileSystem = hpFileSystem;
            Logger = logger;
        }

        public event EventHandler<object> CancelEvent;

        public event DeviceChangedHandler DeviceChangeMessage;

        public ILogHelper Logger { get; set; }
        public string CurrentFrameTypeName { get; set; }

        /// <summary>
        /// Each state set is added to CumulativeStateString, so the record tells every state the
        /// setup went through.
        /// </summary>
        public OobeProgressStates CurrentState
        {
            get { return _currentState; }
            set
            {
                _currentState = value;
                CumulativeStateString.Append(value).Append(',');
            }
        }

        public string NetworkPrinterDisplayName { get; set; }
        public string ConnectedSsid { get; set; }
        public WifiEncryptionType MappedEncryptionType { get; set; }
        public string PrinterIpAddress { get; set; }
        public SmartAppDeviceDataContract PrinterInfo { get; set; }

        /// <summary>
        /// The setup generation of the printer in setup mode chosen.
        /// </summary>
        public DeviceSsidChecker.AwcVersion AwcType => PrinterInfo?.Discovery.WiFi.AwcType ?? DeviceSsidChecker.AwcVersion.None;

        public IWifiNetworkInfo ConnectedWifiNetworkInfo { get; set; }
        public string ConnectedWifiNetworkSecurityKey { get; set; }
        public List<SmartAppDeviceDataContract> WifiNetworksList { get; set; }
        public bool ExitOobeSetup { get; set; }
        public bool ManualInstallThenExit { get; set; }
        public bool CanCreateOwsSession { get; set; }
        public string MatchModel { get; set; }
        public string LaunchContext { get; set; }
        public IConnectionHelper ConnectionHelper { get; set; }
        public IWifiAdapter WifiAdapter { get; set; }
        public ISetupUtils SetupUtils { get; set; }
        public IHPDiagnostics Diagnostics { get; }
        public IShellTitleBar ShellTitleBar { get; set; }
        public List<VsaCodeInfo> VsaCodes { get; set; }
        public SmartAppDeviceDataContract PreviousDevice { get; set; }
        public bool PrinterSupports5GhzNetwork { get; set; }
        public SmartAppDeviceDataContract CurrentDevice { get; set; }
        public int BeaconingSearchDone { get; set; }
        public SmartAppDeviceDataContract DiscoveredPrinterInfo { get; set; }
        public List<SmartAppDeviceDataContract> DiscoveredPrinters { get; set; } = new List<SmartAppDeviceDataContract>();
        public ConnectionType ConnectionTypeSelected { get; set; }
        public IDeviceWatcher DeviceWatcher { get; set; }
        public int AssociationTimeout { get; set; }
        public IDeviceManager DeviceManager { get; set; }
        public INavigationService NavigationService { get; set; }

        /// <summary>
        /// The printer being set up has a print queue on this computer.
        /// </summary>
        public bool IsDeviceInstalled => CurrentDevice != null && CurrentDevice.IsAssociated;

        public bool IsPsdrInstalling => Diagnostics != null && Diagnostics.IsPsdrInstalling;

        public DriverInstallResult DriverResult { get; set; } = DriverInstallResult.Unknown;
        public bool IsDeviceSaved { get; set; }
        public bool IsOwsDone { get; set; }
        public int NoOnlineMsgDisplayedCount { get; set; }
        public PrinterConnectionType PrinterConnection { get; set; }
        public StringBuilder CumulativeStateString { get; } = new StringBuilder();
        public bool IsPhone => false;
        public bool JustChangedToWifiNetwork { get; set; }
        public bool WifiDirectDisabled { get; set; }
        public bool UserSelectedWifi { get; set; }
        public bool OwsCompleted { get; set; }
        public int NumberOfOobeFlowEntries { get; set; }
        public bool IsDevicePicked { get; set; }
        public IExtensionCommand ShareTargetCmd { get; set; }
        public IExtensionCommand PrintCmd { get; set; }
        public IExtensionCommand PrintPhotoDocCmd { get; set; }
        public PasswordStatusEnum PrinterEWSPassword { get; set; }
        public List<string> SupportedCountries { get; set; }
        public List<string> SupportedLanguages { get; set; }
        public Dictionary<string, string> ISOToDeviceRegionMap { get; } = new Dictionary<string, string>();
        public IHPFileSystem HpFileSystem { get; set; }
        public string FirstPrintUrl { get; set; }
        public bool IsCdmPrinter { get; set; }
        public bool IsCdmCloudServicePrinter { get; set; }
        public OwsSetupOnboardingType userOnboardingType { get; set; }
        public string AlpacaGuid { get; set; }
        public BizModelEnum PrinterBizModel { get; set; }
        public int PrinterBizModelOffer { get; set; }
        public bool IsUsbToEthernet { get; set; }
        public bool IsUsbToWifi { get; set; }
        public Dictionary<string, bool> PostOwsActivities { get; set; }
        public bool SkipInvitePrint { get; set; }
        public bool IsUserOnboardingComplete { get; set; }

        /// <summary>
        /// Shows the page with the setup's arguments, which carry this helper on.
        /// </summary>
        public void GoToPage(PageId page, OobeExtCommandEventArgs args)
        {
            Logger?.LogInfo(LogLevel.Info, $"OOBE {CurrentState} to {page}");
            CurrentFrameTypeName = page.ToString();
            args.OobeSetupHelper = this;
            ShellTitleBar.NavigateTo(page, args);
        }

        public void GoBack(OobeExtCommandEventArgs args)
        {
            ShellTitleBar.GoBack();
        }

        /// <summary>
        /// Leaves the wizard for the home page; the device watcher stops with it.
        /// </summary>
        public Task GoHome(OobeExtCommandEventArgs args)
        {
            Logger?.LogInfo(LogLevel.Info, $"OOBE {CurrentState} home, states {CumulativeStateString}");
            StopDeviceWatcher();
            ShellTitleBar.GoHome();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The watcher's changes come as DeviceChangeMessage while the setup runs.
        /// </summary>
        public void StartDeviceWatcher()
        {
            if (DeviceWatcher != null)
            {
                DeviceWatcher.DeviceChanged -= DeviceWatcher_DeviceChanged;
                DeviceWatcher.DeviceChanged += DeviceWatcher_DeviceChanged;
                DeviceWatcher.Start();
            }
        }

        public void StopDeviceWatcher()
        {
            if (DeviceWatcher != null)
            {
                DeviceWatcher.DeviceChanged -= DeviceWatcher_DeviceChanged;
                DeviceWatcher.Stop();
            }
        }

        /// <summary>
        /// Reads whether the printer being set up has a print queue, then keeps it as the user's
        /// selected printer.
        /// </summary>
        public async Task CheckAssociatednessSaveDevice()
        {
            Logger?.LogEnter(CurrentDevice?.ToString());
            if (CurrentDevice != null)
            {
                if (Diagnostics != null)
                {
                    CurrentDevice.Discovery.IsAssociated = await Diagnostics.CheckIfDeviceIsAssociated(CurrentDevice) != null;
                }
                if (!DeviceManager.AppUserDevices.Contains(CurrentDevice))
                {
                    DeviceManager.AppUserDevices.Add(CurrentDevice);
                }
                DeviceManager.SelectedItem = CurrentDevice;
                await DeviceManager.SaveApplicationDevicesAsync();
                IsDeviceSaved = true;
            }
            Logger?.LogExit($"installed:{IsDeviceInstalled}");
        }

        /// <summary>
        /// The printer being set up becomes the selected printer of the user's list.
        /// </summary>
        public async Task SaveRecentSelectedItem()
        {
            if (CurrentDevice != null)
            {
                DeviceManager.SelectedItem = DeviceManager.AppUserDevices.FirstOrDefault(d => d.Equals(CurrentDevice)) ?? CurrentDevice;
                await DeviceManager.SaveApplicationDevicesAsync();
            }
        }

        /// <summary>
        /// Whether the printer found is on the Wi-Fi network this computer is on; setMismatch is
        /// told when it is on another one.
        /// </summary>
        public async Task<bool> CheckDiscoveredPrinterIsOnSameWifi(SmartAppDeviceDataContract device, Action<bool> setMismatch)
        {
            WifiProfileSettings profile = null;
            var onWifi = await DeviceManager.DeviceOperationService.GetActiveWifiProfile(device, value => profile = value) && profile != null;
            var same = onWifi && profile.SSID == ConnectedSsid;
            setMismatch?.Invoke(onWifi && !same);
            return same;
        }

        /// <summary>
        /// Whether the printer is on the network over its Ethernet port.
        /// </summary>
        public async Task<bool> CheckIfPrinterIsOnEthernet(SmartAppDeviceDataContract device)
        {
            List<IPSettings> settings = null;
            return await DeviceManager.DeviceOperationService.GetIPSettings(device, new List<ConnectivityPortType> { ConnectivityPortType.Ethernet }, value => settings = value)
                && settings != null && settings.Any(s => s.ConnectivityPort == ConnectivityPortType.Ethernet && s.IsConnected);
        }

        /// <summary>
        /// The name with the printer's host name after it, as "name (host)"; the name alone when
        /// the printer has none.
        /// </summary>
        public Task<string> CreateDisplayNameWithHostname(SmartAppDeviceDataContract CurrentDevice, string displayName)
        {
            var host = CurrentDevice?.HostName;
            return Task.FromResult(string.IsNullOrEmpty(host) || string.IsNullOrEmpty(displayName) ? displayName : $"{displayName} ({host})");
        }

        public void OnCancelEvent(object sender, EventArgs e)
        {
            CancelEvent?.Invoke(sender, e);
        }

        public void InvokeDeviceAdded(SmartAppDeviceDataContract ddc)
        {
            DeviceChangeMessage?.Invoke(this, new DeviceChangedEventArgs(DeviceChangedEventArgs.ChangeType.Added, ddc));
        }

        public void InvokeDeviceRemoved(SmartAppDeviceDataContract ddc)
        {
            DeviceChangeMessage?.Invoke(this, new DeviceChangedEventArgs(DeviceChangedEventArgs.ChangeType.Removed, ddc));
        }

        /// <summary>
        /// A first print is offered for a printer that is on and has its print queue.
        /// </summary>
        public Task<bool> CanShowFirstPrintScreen()
        {
            return Task.FromResult(IsDeviceInstalled && CurrentDevice.IsOnline);
        }

        /// <summary>
        /// The first print document the online setup downloaded, or null.
        /// </summary>
        public async Task<IHPFile> GetFirstPrintFile()
        {
            var path = Path.Combine(HpFileSystem.GetLocalStorageFolderPath(), FirstPrintFileName);
            return File.Exists(path) ? await HpFileSystem.GetFileFromPathAsync(path) : null;
        }

        /// <summary>
        /// An image document is its own preview; nothing here draws the pages of any other, so it
        /// has none (empty).
        /// </summary>
        public Task<string> GetFirstPrintPreviewImagePath(IHPFile pdffile)
        {
            var extension = Path.GetExtension(pdffile?.Path ?? string.Empty).ToLowerInvariant();
            return Task.FromResult(extension == ".png" || extension == ".jpg" || extension == ".jpeg" ? pdffile.Path : string.Empty);
        }

        public OobeExtCommandEventArgs GetFirstPrintArgs(IHPFile file)
        {
            return new OobeExtCommandEventArgs
            {
                OobeSetupHelper = this,
                LaunchFrom = LaunchContext,
                DevicePicked = CurrentDevice,
                CanCreateOwsSession = CanCreateOwsSession,
                PrintArgs = new OobePrintArgs
                {
                    PrintFileList = file == null ? new List<IHPFile>() : new List<IHPFile> { file },
                    Command = PrintPhotoDocCmd
                }
            };
        }

        /// <summary>
        /// Whether the setup starts from a printer chosen in the printer picker, so it need not
        /// look for one; bForce counts any start as one. The picker's Add Printer chooses none.
        /// </summary>
        public bool StartingFromDevicePicker(string launchFrom, bool bForce = false)
        {
            return bForce
                || launchFrom == OobeLaunchFrom.DPDeviceClickedEntry.ToString()
                || launchFrom == OobeLaunchFrom.DPBeaconingClickedEntry.ToString();
        }

        /// <summary>
        /// Joins the printer being set up to the print queue the diagnostics kit lists for it (a
        /// queue named after its model); false when there is none.
        /// </summary>
        public bool AssociateCurrentPrinterUsingPSDr()
        {
            var model = CurrentDevice?.ModelName;
            var queues = (NSArray)new PrintQueueManager().InstalledPrintQueues.Object;
            string queue = null;
            for (nuint i = 0; model != null && queue == null && i < queues.Count; i++)
            {
                var name = NSString.FromHandle(queues.ValueAt(i));
                queue = name.Contains(model) ? name : null;
            }
            if (queue == null)
            {
                return false;
            }
            if (!CurrentDevice.Discovery.SystemDevices.Any(q => q.Name == queue))
            {
                var port = CurrentDevice.IsNetworkConnected ? $"ipp://{CurrentDevice.IpAddress}/ipp/print" : CurrentDevice.Discovery.Usb?.Address;
                CurrentDevice.Discovery.SystemDevices.Add(new SystemDeviceInfo { Name = queue, PrinterPort = port });
            }
            CurrentDevice.Discovery.IsAssociated = true;
            return true;
        }

        /// <summary>
        /// Installs the printer's print queue that a setup left for later.
        /// </summary>
        public async Task DoPendingSmartDriverInstall()
        {
            if (Diagnostics != null && Diagnostics.GetSmartDriverInstallFlag())
            {
                Diagnostics.SetSmartDriverInstallFlag(false);
                await SetupSmartDriver();
            }
        }

        /// <summary>
        /// Whether the printer offers the cloud services over CDM.
        /// </summary>
        public async Task<bool> CheckIfCdmPrinter()
        {
            IsCdmPrinter = CurrentDevice != null && await DeviceManager.DeviceOperationService.IsCdmServiceSupported<IXVEVO.Jarvis.DeviceSvcs.Cdm.IRemoteAuthHelper>(CurrentDevice);
            IsCdmCloudServicePrinter = CurrentDevice != null && await DeviceManager.DeviceOperationService.IsCdmServiceSupported<IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices.CloudServices>(CurrentDevice);
            return IsCdmPrinter;
        }

        /// <summary>
        /// Reads the printer's business model and offer from its cloud services; false when it
        /// does not tell.
        /// </summary>
        public async Task<bool> CheckPrinterBizModel()
        {
            var told = false;
            if (CurrentDevice != null)
            {
                string model = null;
                told = await DeviceManager.DeviceOperationService.GetBizModel(CurrentDevice, value => model = value, value => PrinterBizModelOffer = value);
                PrinterBizModel = told && Enum.TryParse(model, out BizModelEnum known) ? known : BizModelEnum.Unknown;
            }
            Logger?.LogInfo(LogLevel.Info, $"business model {PrinterBizModel} offer {PrinterBizModelOffer} told:{told}");
            return told;
        }

        /// <summary>
        /// Installs the print queue of the printer being set up unless it has one; while another
        /// install runs, this one is left for DoPendingSmartDriverInstall.
        /// </summary>
        public async Task<bool> SetupSmartDriver()
        {
            Logger?.LogEnter(CurrentDevice?.ToString());
            if (CurrentDevice == null || Diagnostics == null)
            {
                Logger?.LogExit("no printer");
                return false;
            }
            if (!IsDeviceInstalled)
            {
                if (Diagnostics.IsPsdrInstalling)
                {
                    Diagnostics.SetSmartDriverInstallFlag(true);
                    Logger?.LogExit("left for later");
                    return false;
                }
                var response = await Diagnostics.AutoInstallDriver(CurrentDevice, LaunchContext);
                DriverResult = response.Result;
                if (DriverResult == DriverInstallResult.Success || DriverResult == DriverInstallResult.SuccessDriverUpgradeInProgress)
                {
                    AssociateCurrentPrinterUsingPSDr();
                }
                await CheckAssociatednessSaveDevice();
            }
            Logger?.LogExit($"{DriverResult} installed:{IsDeviceInstalled}");
            return IsDeviceInstalled;
        }

        private void DeviceWatcher_DeviceChanged(object sender, DeviceChangedEventArgs e)
        {
            DeviceChangeMessage?.Invoke(this, e);
        }
    }
}
