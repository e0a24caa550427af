/*
 * Declares the app-level capability view model and a picker view enum. The model is set up through
 * InitializeAsync with device-manager, logging, storage and developer-settings services. It holds
 * the current entitlements and device, and it answers which functions, functional groups and
 * master-detail groups a given device offers. It also reads, builds and updates the personalized
 * tile ordering, raising TilesPersonalizedMessage. Extension commands are resolved by page id,
 * command key name or group. SetPrerequisites supplies region, carousel, service and user-state
 * inputs in a single call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SwaggerSvcs.Portal;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.SuppliesSubscription.Abstractions;

namespace IXVEVO.CoreVm
{
    /// <summary>
    /// Three picker view kinds; ActivePicker is zero, the default value.
    /// </summary>
    public enum DevicePickerViewType
    {
        ActivePicker,
        InactivePicker,
        RecentPicker
    };

    public interface IApplicationCapabilitiesVm
    {
        /// <summary>
        /// Written with its full namespace; UpdateEntitlements takes the same type to replace it.
        /// </summary>
        IXVEVO.Jarvis.SwaggerSvcs.Portal.Services Entitlements { get; }
        IDeviceVm CurrentDevice { get; }

        Task InitializeAsync(IDeviceManager deviceManager,
            ILogHelper logHelper, IAppStorage appStorage,
            IDeveloperSettings developerSettings);

        void UpdateEntitlements(IXVEVO.Jarvis.SwaggerSvcs.Portal.Services entitlements);
        Task<List<IDeviceFunctionVm>> GetListAvailableFunctions(IDeviceVm currentDevice);
        Task<List<IFunctionalGroupVm>> GetListAvailableGroups(IDeviceVm currentDevice);
        /// <summary>
        /// forMasterGroup names the master group whose detail groups are requested for the given
        /// device.
        /// </summary>
        Task<List<IFunctionalGroupVm>> GetListAvailableMasterDetailGroups(IDeviceVm currentDevice, string forMasterGroup);
        Task<List<AppItem>> GetSupportedAppItems();

        /// <summary>
        /// The event payload is typed as object, so handlers must cast it themselves.
        /// </summary>
        event EventHandler<object> TilesPersonalizedMessage;
        Task<SortedTiles> GetListToPersonalize(string currentRegion);
        /// <summary>
        /// hiddenTiles keys tiles by an int, and publishEvent defaults to false when omitted.
        /// </summary>
        Task UpdatePersonalizeTiles(SortedTiles oldTiles, SortedTiles newTiles, Dictionary<int, FunctionTile> hiddenTiles, bool publishEvent = false);
        IExtensionCommand GetCommandFromPageId(PageId pageId);
        IExtensionCommand GetCommandFromCommandKeyName(string commandName);
        /// <summary>
        /// onlyHome defaults to false when the caller leaves it out.
        /// </summary>
        Task<bool> CheckSupportedRegionForSoftFax(string currentRegion,bool onlyHome = false);
        Task<SortedTiles> ReadSortedTilesList();
        IExtensionCommand GetSpecifiedCommandForGroup(string groupName, string commandName);
        /// <summary>
        /// Takes thirteen inputs at once; none has a default, so every caller must supply all eight
        /// bool flags.
        /// </summary>
        void SetPrerequisites(string homeGeographicRegionUpper,
                              int countOfCarouselItems,
                              Setting virtualAlertPromoOptinSetting,
                              IAutoReplenishmentService autoReplenishmentService,
                              IConnectionHelper connectionHelper,
                              bool isWebCamPresent,
                              bool doesDeviceSupportFaxAndIsEnabled,
                              bool isCurrentRegionIiSupported,
                              bool isCurrentRegionHpcSupported,
                              bool isAnyWizardSupported, bool isAuthorizedPrinter, bool isLegacyUser, bool isUserOnboardingDone);
    }
}
