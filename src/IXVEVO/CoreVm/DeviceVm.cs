/*
 * Wraps one discovered printer record for the pages and keeps its status, supplies and status icon
 * current. Initialize reads the status, then the supplies. Each read ends by recomputing
 * DeviceStatusIconState from both the composite status and SuppliesLowOrMissing, so the icon
 * always uses the latest values of both. Status comes from the IDeviceStatus object and is copied
 * into CompositeStatusVm. Supplies are read from DeviceModel.Supplies after the device manager's
 * characteristics request and wrapped as SupplyDataVm items. The subscription update reads flags
 * set by the supplies read, so it belongs after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.SuppliesSubscription.Abstractions;

namespace IXVEVO.CoreVm
{
    /// <summary>
    /// One printer as the pages show it: its names and address, its status and status icon, and
    /// its supplies, read from the printer through the device manager.
    /// </summary>
    public class DeviceVm : BindableBase, IDeviceVm
    {
        protected readonly IDeviceManager _deviceManager;
        protected readonly ILogHelper _logger;
        /// <summary>
        /// When true, a printer not yet associated gets the Warning icon even when its supplies are
        /// fine.
        /// </summary>
        private readonly bool _showWarningIfUnassociated;
        /// <summary>
        /// Set for a cloud printer's card: being offline then does not make the icon NotReady, and
        /// the cloud variant of the icon is used.
        /// </summary>
        private readonly bool _isVirtualRoamCard;
        private string _name;
        private string _address;
        private IDeviceStatus _printerStatus;
        private DeviceStatusIconEnum _deviceStatusIconState;
        private bool _suppliesLowOrMissing;
        private bool _suppliesAvailable;

        /// <summary>
        /// Only device is the printer record; a null record leaves names, address and status null,
        /// TrayLevel -1 and IsAssociated false. A given printerStatus takes the place of the
        /// record's own status object, and the logger falls back to the device manager's.
        /// </summary>
        public DeviceVm(SmartAppDeviceDataContract device, IDeviceManager deviceManager, IDeviceStatus printerStatus = null, IConnectionHelper connectionHelper = null,
            bool showWarningIfUnassociated = true, bool isBigPlus = false, bool isVirtualRoamCard = false, ILogHelper logHelper = null)
        {
            DeviceModel = device;
            _deviceManager = deviceManager;
            _logger = logHelper ?? deviceManager?.Logger;
            _showWarningIfUnassociated = showWarningIfUnassociated;
            _isVirtualRoamCard = isVirtualRoamCard;
            _name = device?.DisplayName;
            _address = device?.IpAddress;
            _printerStatus = printerStatus ?? device?.Status;
            ConnectionHelper = connectionHelper;
            SuppliesData = new ObservableCollection<SupplyDataVm>();
            ShouldShowInIncrementsOfTen = true;
            // -1 stands for an unknown tray level; UpdateDevicePaperLevels keeps the same rule.
            TrayLevel = device?.TrayLevelInfo ?? -1;
            CompositeStatusVm = new CompositeStatusVm { IsAssociated = device?.IsAssociated ?? false, SupplyType = device?.SupplyType };
            // The command reads the status with calledFromSupplies false; that flag only goes into
            // the log line.
            UpdateDeviceStatusCommand = new BindableCommand(async () => await UpdateDeviceStatus(false));
            UpdateDeviceSuppliesCommand = new BindableCommand(async () => await UpdateDeviceSupplies());
        }

        public SmartAppDeviceDataContract DeviceModel { get; }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string DisplayName => DeviceModel?.DisplayName;

        public string ModelName => DeviceModel?.ModelName;

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public string HostName => DeviceModel?.HostName;

        /// <summary>
        /// No picture of the model is known, so there is none to show.
        /// </summary>
        public string DeviceImageLarge => null;

        public string DeviceImageSmall => null;

        public string DeviceImageSquare => null;

        public bool SuppliesLowOrMissing
        {
            get { return _suppliesLowOrMissing; }
            set { SetProperty(ref _suppliesLowOrMissing, value); }
        }

        public bool HasSubscriptionSupply { get; set; }

        /// <summary>
        /// Supplies that come by subscription are not ordered.
        /// </summary>
        public bool ShowOrderSuppliesButton => !HasSubscriptionSupply && !IsInstantInkEnrolled;

        public bool BadCartridges { get; set; }

        public bool HasSomeTriColorCartridge { get; set; }

        public IDeviceStatus PrinterStatus
        {
            get { return _printerStatus; }
            set { SetProperty(ref _printerStatus, value); }
        }

        public IConnectionHelper ConnectionHelper { get; set; }

        public IAutoReplenishmentService AutoReplenishService { get; set; }

        public ICompositeStatusVm CompositeStatusVm { get; set; }

        public bool IsOnline => DeviceModel?.IsOnline ?? false;

        /// <summary>
        /// The program has no status icons; DeviceStatusIconState tells the state.
        /// </summary>
        public Stream DeviceStatusIcon => null;

        public DeviceStatusIconEnum DeviceStatusIconState
        {
            get { return _deviceStatusIconState; }
            private set { SetProperty(ref _deviceStatusIconState, value); }
        }

        public Stream DeviceConnectionIcon => null;

        public bool IsUpdOrEprintDriverInstalled { get; set; }

        public BindableCommand UpdateDeviceStatusCommand { get; }

        public BindableCommand UpdateDeviceSuppliesCommand { get; }

        public ObservableCollection<SupplyDataVm> SuppliesData { get; }

        public bool SuppliesAvailable
        {
            get { return _suppliesAvailable; }
            set { SetProperty(ref _suppliesAvailable, value); }
        }

        public bool ShouldGetNewSupplies { get; set; }

        public int TrayLevel { get; set; }

        public bool IsInstantInkEligible { get; set; }

        public bool IsInstantInkEnrolled { get; set; }

        public bool ShouldShowInIncrementsOfTen { get; set; }

        public string AutoReplenishSettingsButtonUrl { get; set; }

        public IConnectedRemotePrinter RemotePrinter { get; set; }

        /// <summary>
        /// Status first, then supplies; both end by recomputing the icon, so afterwards the icon
        /// reflects both reads.
        /// </summary>
        public async Task Initialize()
        {
            await UpdateDeviceStatus(false);
            await UpdateDeviceSupplies();
        }

        /// <summary>
        /// Raises CompositeStatusVm changed by hand because the composite object stays the same
        /// while its contents change; the icon is recomputed from the new status before that.
        /// </summary>
        public void SetStatus(StatusType status)
        {
            CompositeStatusVm.PrinterStatus = status;
            UpdateDeviceStatusIcon();
            OnPropertyChanged(nameof(CompositeStatusVm));
        }

        /// <summary>
        /// Reads the printer's status; a printer that does not answer is offline. Raises PrinterStatus
        /// changed once read.
        /// </summary>
        public async Task UpdateDeviceStatus(bool calledFromSupplies)
        {
            _logger?.LogEnter($"{DisplayName} calledFromSupplies:{calledFromSupplies}");
            // Without a status object or a device record nothing is read, and the old composite
            // status stays; only the enter and exit logs are written.
            if (PrinterStatus != null && DeviceModel != null)
            {
                await PrinterStatus.GetDeviceStatus(DeviceModel, ProtocolType.DiscoveryProtocol);
                // IsAssociated is copied before SetStatus so that the unassociated Warning check
                // in UpdateDeviceStatusIcon sees the fresh value.
                CompositeStatusVm.IoRef = PrinterStatus.IoRef;
                CompositeStatusVm.AlertDetails = PrinterStatus.AlertDetails;
                CompositeStatusVm.IsAssociated = DeviceModel.IsAssociated;
                SetStatus(PrinterStatus.SupportedCurrentStatus);
                // The status object stays, read anew: its followers hear of it here.
                OnPropertyChanged(nameof(PrinterStatus));
            }
            _logger?.LogExit(CompositeStatusVm.ToString());
        }

        /// <summary>
        /// Reads the printer's supplies into SuppliesData; false when the printer gave none.
        /// </summary>
        public async Task<bool> UpdateDeviceSupplies()
        {
            _logger?.LogEnter(DisplayName);
            // Returns false without touching SuppliesData when there is no record or device
            // manager, so earlier supplies stay listed.
            if (DeviceModel == null || _deviceManager == null)
            {
                return false;
            }
            await _deviceManager.GetProductCharacteristics(DeviceModel, DeviceModel.ModelName, getCompleteCharacteristics: true);
            // Supplies are read from the record after the characteristics request; a null list
            // counts as no supplies, giving an empty SuppliesData and a false result.
            var supplies = DeviceModel.Supplies ?? new List<SupplyData>();
            SuppliesData.Clear();
            foreach (var supply in supplies)
            {
                // Each item copies ShouldShowInIncrementsOfTen as it is now; a later change to the
                // flag reaches the list only on the next read.
                SuppliesData.Add(new SupplyDataVm(supply) { ShouldShowInIncrementsOfTen = ShouldShowInIncrementsOfTen });
            }
            SuppliesAvailable = SuppliesData.Count > 0;
            HasSubscriptionSupply = supplies.Any(s => s.IsSubscription);
            HasSomeTriColorCartridge = supplies.Any(s => s.IsTriColor);
            // A supply counts as low or missing when its view model gives a warning image.
            SuppliesLowOrMissing = SuppliesData.Any(HasWarning);
            // A supply in either the defective-reorder or the wrong-type-or-damaged state marks
            // the cartridges as bad.
            BadCartridges = supplies.Any(s => s.SupplyState == StatusType.consumableDefectiveReorder || s.SupplyState == StatusType.consumableWrongCartridgeTypeOrDamaged);
            // The Warning icon depends on SuppliesLowOrMissing, so the icon is recomputed after it
            // is set.
            UpdateDeviceStatusIcon();
            _logger?.LogExit($"{SuppliesData.Count} supplies, low or missing:{SuppliesLowOrMissing}");
            return SuppliesAvailable;
        }

        public Task<bool> UpdateDevicePaperLevels()
        {
            // True when the record knows the tray level; a missing record or level gives -1 and
            // false.
            TrayLevel = DeviceModel?.TrayLevelInfo ?? -1;
            return Task.FromResult(TrayLevel >= 0);
        }

        /// <summary>
        /// A printer with supplies has the ink subscription where the region offers it; it is
        /// enrolled when its supplies come by subscription.
        /// </summary>
        public Task<bool> UpdateInstantInkCapability(bool isCurrentRegionIISupported)
        {
            // Both values come from the last supplies read: with no read yet, or no supplies, the
            // printer is neither eligible nor enrolled, whatever the region.
            IsInstantInkEnrolled = HasSubscriptionSupply;
            IsInstantInkEligible = isCurrentRegionIISupported && SuppliesAvailable;
            return Task.FromResult(IsInstantInkEligible);
        }

        /// <summary>
        /// Asks the replenishment service, with the user's consent, whether the printer is enrolled
        /// in automatic supply replenishment; its answer gives the address of the printer's
        /// replenishment settings.
        /// </summary>
        public async Task<bool> UpdateDeviceArsEnrollment(bool virtualAlertPromoOptinSetting)
        {
            // Cleared first, so declined consent, no service or no record gives false and leaves
            // no URL from an earlier call.
            AutoReplenishSettingsButtonUrl = null;
            if (virtualAlertPromoOptinSetting && AutoReplenishService != null && DeviceModel != null)
            {
                var info = await AutoReplenishService.GetServiceManagementInfo(DeviceModel.ModelName, DeviceModel.SerialNumber, DeviceModel.ProductNumber, null);
                // An answer without service settings or URL also leaves the URL null and the
                // result false; an empty URL counts as not enrolled.
                AutoReplenishSettingsButtonUrl = info?.serviceSettings?.url;
            }
            return !string.IsNullOrEmpty(AutoReplenishSettingsButtonUrl);
        }

        /// <summary>
        /// Leaves the setup button as it is and completes at once.
        /// </summary>
        public Task UpdateSetupButton(CarouselDeviceVm newDeviceVm)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns an empty result at once, whatever testSecurityBadges is.
        /// </summary>
        public SecurityAssessmentResult GetSmartSecurityResultAsync(bool testSecurityBadges = false)
        {
            return new SecurityAssessmentResult();
        }

        /// <summary>
        /// The status icon: offline printers are not ready; errors and missing cartridges come
        /// before supply warnings. A cloud printer's card shows the cloud variants.
        /// </summary>
        public DeviceStatusIconEnum UpdateDeviceStatusIcon()
        {
            var state = DeviceStatusIconEnum.Ready;
            var status = CompositeStatusVm.PrinterStatus;
            // The checks run in order and the first match wins: offline, then missing cartridge,
            // then error, then warning. So an offline printer with low supplies shows NotReady,
            // and an online one with a missing cartridge and low supplies shows CatridgeMissing.
            if (!IsOnline && !_isVirtualRoamCard)
            {
                state = DeviceStatusIconEnum.NotReady;
            }
            else if (status == StatusType.StatusCartridgeMissing || status == StatusType.FrontPanelCartridgeMissing)
            {
                state = DeviceStatusIconEnum.CatridgeMissing;
            }
            else if (PrinterStatus?.IsError == true)
            {
                state = DeviceStatusIconEnum.Error;
            }
            else if (SuppliesLowOrMissing || (_showWarningIfUnassociated && !CompositeStatusVm.IsAssociated))
            {
                state = DeviceStatusIconEnum.Warning;
            }
            // The cloud variant is the plain state plus CloudReady's value, so this addition
            // relies on the enum keeping each cloud state that far from its plain one.
            if (_isVirtualRoamCard)
            {
                state += (int)DeviceStatusIconEnum.CloudReady;
            }
            DeviceStatusIconState = state;
            return state;
        }

        public override string ToString()
        {
            return $"{DisplayName} ({Address}) {CompositeStatusVm}";
        }

        /// <summary>
        /// The image is only checked for presence, and the using block disposes it before the
        /// result is returned.
        /// </summary>
        private static bool HasWarning(SupplyDataVm supply)
        {
            using (var image = supply.WarningImage)
            {
                return image != null;
            }
        }
    }
}
