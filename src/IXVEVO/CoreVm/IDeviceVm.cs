/*
 * Describes the view model for one printer. It covers identity and address, display images, status
 * and status icons, and supplies and paper levels. It also holds subscription and
 * auto-replenishment state, plus the commands and async update methods that refresh these values.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.SuppliesSubscription.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.CoreVm
{
    public interface IDeviceVm
    {
        SmartAppDeviceDataContract DeviceModel { get; }
        String Name { get; set; }
        String DisplayName { get; }
        String ModelName { get;  }
        String Address { get; set; }
        String HostName { get; }
        String DeviceImageLarge { get; }
        String DeviceImageSmall { get; }
        String DeviceImageSquare { get; }
        bool SuppliesLowOrMissing { get; set; }
        bool HasSubscriptionSupply { get; set; }
        bool ShowOrderSuppliesButton { get; } // there are cases when we do not want to show the Order Supplies button.
        bool BadCartridges { get; set; }
        bool HasSomeTriColorCartridge { get; set; }

        IDeviceStatus PrinterStatus { get; set; }

        IConnectionHelper ConnectionHelper { get; set; }
        IAutoReplenishmentService AutoReplenishService { get; set; }

        void SetStatus(StatusType status);
        ICompositeStatusVm CompositeStatusVm { get; set; }
        bool IsOnline { get; }

        Stream DeviceStatusIcon { get; }
        DeviceStatusIconEnum DeviceStatusIconState { get; }
        Stream DeviceConnectionIcon { get; }
        bool IsUpdOrEprintDriverInstalled { get; set; }

        /// <summary>
        /// Redeclares ToString as part of the contract, though every class already inherits it from
        /// object.
        /// </summary>
        string ToString();
        Task Initialize();

        BindableCommand UpdateDeviceStatusCommand { get; }
        Task UpdateDeviceStatus(bool calledFromSupplies);

        BindableCommand UpdateDeviceSuppliesCommand { get; }

        ObservableCollection<SupplyDataVm> SuppliesData { get; }
        bool SuppliesAvailable { get; set; }
        bool ShouldGetNewSupplies { get; set; }
        int TrayLevel { get; set; }
        bool IsInstantInkEligible { get; set; }
        bool IsInstantInkEnrolled { get; set; }
        bool ShouldShowInIncrementsOfTen { get; set; }
        string AutoReplenishSettingsButtonUrl { get; set; }
        /// <summary>
        /// Returns the same enum type that DeviceStatusIconState exposes.
        /// </summary>
        DeviceStatusIconEnum UpdateDeviceStatusIcon();

        IConnectedRemotePrinter RemotePrinter { get; set; }
        Task<bool> UpdateDeviceSupplies();
        Task<bool> UpdateDevicePaperLevels();
        /// <summary>
        /// When the caller omits isCurrentRegionIISupported, it is passed as true.
        /// </summary>
        Task<bool> UpdateInstantInkCapability(bool isCurrentRegionIISupported = true);
        Task<bool> UpdateDeviceArsEnrollment(bool virtualAlertPromoOptinSetting);
        Task UpdateSetupButton(CarouselDeviceVm newDeviceVm);

        /// <summary>
        /// Returns the result directly rather than as a Task, so callers cannot await it;
        /// testSecurityBadges defaults to false.
        /// </summary>
        SecurityAssessmentResult GetSmartSecurityResultAsync(bool testSecurityBadges = false);
    }
}
