// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager over the stand-in printers of Printers.json; keeps the user's printers in the storage folder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager : IDeviceManager
    {
        /// <summary>
        /// The stand-in printers, beside the program.
        /// </summary>
        public const string PrintersFileName = "Printers.json";

        /// <summary>
        /// The user's printers, in the storage folder.
        /// </summary>
        public const string DevicesFileName = "AppUserDevices.json";

        private static readonly JsonSerializerSettings SavedDevicesSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new StandInDeviceTypeBinder(),
            Formatting = Formatting.Indented,
            EqualityComparer = ReferenceEqualityComparer.Instance,
            Converters = { new StringEnumConverter() }
        };

        private readonly SemaphoreSlim _storageLock = new SemaphoreSlim(1, 1);
        private readonly List<StandInPrinter> _printers;
        private readonly string _storageFolder;
        private bool _devicesLoaded;

        /// <summary>
        /// Printers from Printers.json beside the program, the user's list in the program's
        /// storage folder.
        /// </summary>
        public StandInDeviceManager(ILogHelper logger)
            : this(logger, null, null)
        {
        }

        /// <summary>
        /// A null printersFile or storageFolder stands for the default one.
        /// </summary>
        public StandInDeviceManager(ILogHelper logger, string printersFile, string storageFolder)
        {
            Logger = logger;
            PrintersFile = printersFile ?? Path.Combine(AppContext.BaseDirectory, PrintersFileName);
            _storageFolder = storageFolder;
            _printers = ReadPrinters(PrintersFile);
            AppUserDevices = new ObservableCollection<DeviceDataContract>();
            // Each of the user's printers reports its status through the device's Status.
            AppUserDevices.CollectionChanged += (sender, e) =>
            {
                foreach (var device in e.NewItems?.OfType<DeviceDataContract>() ?? Enumerable.Empty<DeviceDataContract>())
                {
                    device.Status = device.Status ?? new StandInDeviceStatus(this);
                }
            };
            ConnectionHelper = new StandInConnectionHelper(this);
            DeviceDiscoveryService = new StandInDeviceDiscoveryService(this);
            DeviceOperationService = new StandInDeviceOperationService(this);
            Current = this;
        }

        public ILogHelper Logger { get; private set; }

        public DeviceDataContract SelectedItem { get; set; }

        public ObservableCollection<DeviceDataContract> AppUserDevices { get; private set; }

        public IDeviceDiscoveryService DeviceDiscoveryService { get; private set; }

        public IDeviceOperationService DeviceOperationService { get; private set; }

        /// <summary>
        /// The connection checks over these printers.
        /// </summary>
        public IConnectionHelper ConnectionHelper { get; private set; }

        public string PrintersFile { get; private set; }

        /// <summary>
        /// The stand-in printers; change their state to change what the program sees.
        /// </summary>
        public IReadOnlyList<StandInPrinter> Printers
        {
            get { return _printers; }
        }

        public string StorageFolder
        {
            get
            {
                return _storageFolder ?? new HPFileSystem().GetLocalStorageFolderPath();
            }
        }

        public string DevicesFile
        {
            get { return Path.Combine(StorageFolder, DevicesFileName); }
        }

        public async Task LoadApplicationDevicesAsync(bool updateStatus = false, bool forceReload = false)
        {
            Logger?.LogEnter($"updateStatus:{updateStatus} forceReload:{forceReload}");
            await _storageLock.WaitAsync();
            try
            {
                if (!_devicesLoaded || forceReload)
                {
                    // A first load keeps the printers added before it; a forced one replaces them.
                    var saved = ReadSavedDevices();
                    var loaded = saved.Devices ?? new List<DeviceDataContract>();
                    var added = forceReload ? new List<DeviceDataContract>() : AppUserDevices.Where(d => !loaded.Contains(d)).ToList();
                    AppUserDevices.Clear();
                    foreach (var device in loaded.Concat(added))
                    {
                        AppUserDevices.Add(device);
                    }
                    var selected = saved.SelectedIndex >= 0 && saved.SelectedIndex < loaded.Count
                        ? loaded[saved.SelectedIndex]
                        : saved.Selected;
                    if (selected != null || forceReload)
                    {
                        SelectedItem = selected;
                    }
                    _devicesLoaded = true;
                }
            }
            finally
            {
                _storageLock.Release();
            }

            if (updateStatus)
            {
                foreach (var device in AppUserDevices.ToList())
                {
                    await RefreshAsync(device);
                }
                if (SelectedItem != null && !AppUserDevices.Contains(SelectedItem))
                {
                    await RefreshAsync(SelectedItem);
                }
            }
            Logger?.LogExit($"{AppUserDevices.Count} devices, selected {SelectedItem}");
        }

        public async Task SaveApplicationDevicesAsync()
        {
            Logger?.LogEnter();
            await _storageLock.WaitAsync();
            try
            {
                var devices = AppUserDevices.ToList();
                var selectedIndex = SelectedItem == null ? -1 : devices.FindIndex(d => ReferenceEquals(d, SelectedItem));
                var saved = new StandInSavedDevices
                {
                    Devices = devices,
                    SelectedIndex = selectedIndex,
                    Selected = selectedIndex < 0 ? SelectedItem : null
                };
                Directory.CreateDirectory(StorageFolder);
                var path = DevicesFile;
                var temporary = path + ".tmp";
                File.WriteAllText(temporary, JsonConvert.SerializeObject(saved, typeof(StandInSavedDevices), SavedDevicesSettings));
                File.Move(temporary, path, true);
                _devicesLoaded = true;
            }
            catch (Exception e)
            {
                Logger?.LogException("saving the user's printers failed", e);
            }
            finally
            {
                _storageLock.Release();
            }
            Logger?.LogExit($"{AppUserDevices.Count} devices");
        }

        /// <summary>
        /// The printer found by the device's identity (UUID, serial number) or address; else,
        /// for characteristics only, a printer of the model. regenerateSNMPAgent and
        /// skipXmlCapabilities change nothing here: the stand-in has no SNMP agent and no
        /// separate capabilities document.
        /// </summary>
        public async Task<bool> GetProductCharacteristics(DeviceDataContract device, string modelName, bool regenerateSNMPAgent = false, bool getCompleteCharacteristics = false, bool skipXmlCapabilities = false)
        {
            Logger?.LogEnter($"{device} model:{modelName} complete:{getCompleteCharacteristics}");
            if (device == null)
            {
                Logger?.LogExit("no device");
                return false;
            }

            var printer = FindPrinter(device);
            var sameDevice = printer != null;
            if (printer == null && !string.IsNullOrEmpty(modelName))
            {
                printer = _printers.FirstOrDefault(p => string.Equals(p.ModelName, modelName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(p.ModelSeriesName, modelName, StringComparison.OrdinalIgnoreCase));
            }
            if (printer == null)
            {
                Logger?.LogExit("unknown device and model");
                return false;
            }

            if (string.IsNullOrEmpty(device.ModelName))
            {
                device.ModelName = printer.ModelName;
            }
            if (string.IsNullOrEmpty(device.ModelSeriesName))
            {
                device.ModelSeriesName = printer.ModelSeriesName;
            }
            device.ProductNumber = printer.ProductNumber;
            device.IsScanSupported = printer.ScanSupported;
            device.IsCaptureAppSupported = printer.CaptureAppSupported;
            device.IsWiaScanSupported = printer.ScanSupported && printer.Usb != null;
            device.IsSmartSecuritySupported = printer.SmartSecuritySupported;
            device.IsIppSupported = printer.IppSupported ? SupportState.supported : SupportState.No;
            device.PrintCapabilities = PrintCapabilitiesOf(printer);
            device.IsTonerDevice = printer.Technology == "Laser";
            // Discovery lists a printer reached through the cloud only while the user who claimed it is signed in.
            device.IsRemotePrinter = device.IsRemoteOnly = printer.Remote;
            device.IsClaimedPrinter = device.IsClaimedPrinter || printer.Remote;
            device.IsCloudPullSupported = printer.CloudPullEnabled || printer.CloudPullSettable;
            device.IsCloudPullEnabled = printer.CloudPullEnabled;
            device.IsCloudPullSettable = printer.CloudPullSettable;

            if (sameDevice)
            {
                if (string.IsNullOrEmpty(device.SerialNumber))
                {
                    device.SerialNumber = printer.SerialNumber;
                }
                if (string.IsNullOrEmpty(device.Uuid))
                {
                    device.Uuid = printer.Uuid;
                }
                if (device.IsNetworkConnected && printer.Network != null)
                {
                    if (string.IsNullOrEmpty(device.MacAddress))
                    {
                        device.MacAddress = printer.Network.MacAddress;
                    }
                    if (string.IsNullOrEmpty(device.HostName))
                    {
                        device.HostName = printer.Network.HostName;
                    }
                }
                if (getCompleteCharacteristics)
                {
                    await RefreshAsync(device);
                }
            }
            Logger?.LogExit($"{device} from {printer}");
            return true;
        }

        /// <summary>
        /// The stand-in printer the device is: same UUID, else same serial number, else same
        /// network or USB address; null when none is.
        /// </summary>
        public StandInPrinter FindPrinter(DeviceDataContract device)
        {
            return device == null ? null : FindPrinter(device.Discovery);
        }

        public StandInPrinter FindPrinter(DiscoveredDevice device)
        {
            if (device == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(device.Uuid))
            {
                return _printers.FirstOrDefault(p => string.Equals(p.Uuid, device.Uuid, StringComparison.OrdinalIgnoreCase));
            }
            if (!string.IsNullOrEmpty(device.SerialNumber))
            {
                return _printers.FirstOrDefault(p => string.Equals(p.SerialNumber, device.SerialNumber, StringComparison.OrdinalIgnoreCase));
            }
            var network = device.Network;
            var usb = device.Usb;
            return _printers.FirstOrDefault(p =>
                (p.Network != null && network != null
                    && ((!string.IsNullOrEmpty(network.IpAddress) && network.IpAddress == p.Network.IpAddress)
                        || (!string.IsNullOrEmpty(network.DnsHostName) && string.Equals(network.DnsHostName, p.Network.HostName, StringComparison.OrdinalIgnoreCase))
                        || (!string.IsNullOrEmpty(network.Address) && string.Equals(network.Address, p.Network.MacAddress, StringComparison.OrdinalIgnoreCase))
                        || (!string.IsNullOrEmpty(network.DnsServiceName) && network.DnsServiceName == p.Network.BonjourName)))
                || (p.Usb != null && usb != null && !string.IsNullOrEmpty(usb.Address) && usb.Address == p.Usb.Address));
        }

        /// <summary>
        /// Reads the device's online state, status and supplies from its printer.
        /// </summary>
        private async Task RefreshAsync(DeviceDataContract device)
        {
            var printer = FindPrinter(device);
            if (device.IsNetworkConnected)
            {
                await ConnectionHelper.VerifyNetworkConnection(device, true);
            }
            if (device.Discovery.Usb != null && !string.IsNullOrEmpty(device.Discovery.Usb.Address))
            {
                var attached = await ConnectionHelper.VerifyUsbConnection(device);
                device.Discovery.Usb.IsConnected = attached;
                device.Discovery.Usb.IsOnline = attached;
            }
            if (printer != null && printer.Online)
            {
                device.Supplies = printer.Supplies.Select(StandInCopy.Of).ToList();
            }
            await new StandInDeviceStatus(this).GetDeviceStatus(device, ProtocolType.DiscoveryProtocol);
        }

        private StandInSavedDevices ReadSavedDevices()
        {
            var path = DevicesFile;
            if (File.Exists(path))
            {
                try
                {
                    var saved = JsonConvert.DeserializeObject<StandInSavedDevices>(File.ReadAllText(path), SavedDevicesSettings);
                    if (saved != null)
                    {
                        return saved;
                    }
                }
                catch (Exception e)
                {
                    Logger?.LogException($"reading {path} failed", e);
                }
            }
            return new StandInSavedDevices { Devices = new List<DeviceDataContract>(), SelectedIndex = -1 };
        }

        private List<StandInPrinter> ReadPrinters(string path)
        {
            if (!File.Exists(path))
            {
                Logger?.LogError($"no stand-in printers: {path} is missing");
                return new List<StandInPrinter>();
            }
            var file = JsonConvert.DeserializeObject<StandInPrinterFile>(File.ReadAllText(path));
            var printers = file?.Printers ?? new List<StandInPrinter>();
            Logger?.LogInfo(LogLevel.Info, $"{printers.Count} stand-in printers from {path}");
            return printers;
        }
    }
}
