/*
 * Turns a printer's application capabilities into the functional groups and functions the UI
 * shows, and passes tile personalization through to IApplicationCapabilities. GetGroups does the
 * work for all three listing methods. It keeps supported items of groups whose MasterDetailGroup
 * matches (null for home), drops tiles the user turned off, items with no matching extension
 * command, and SmartSecurity where the device lacks it. It then orders the remaining items by the
 * stored tile order. InitializeAsync is what sets the logger and prepares the capabilities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SwaggerSvcs.Portal;
using IXVEVO.SuppliesSubscription.Abstractions;

namespace IXVEVO.CoreVm
{
    /// <summary>
    /// The functions the program offers for a printer, from its application capabilities: each app
    /// item of a group is a function whose command is the extension command of the same name. Home
    /// groups follow the user's tile order and leave out the tiles the user turned off; a side menu's
    /// groups are those of its name.
    /// </summary>
    public class ApplicationCapabilitiesVm : IApplicationCapabilitiesVm
    {
        private readonly IApplicationCapabilities _appCaps;
        /// <summary>
        /// Set only by InitializeAsync; until then it is null, which the logging calls in GetGroups
        /// allow for.
        /// </summary>
        private ILogHelper _logger;

        public ApplicationCapabilitiesVm(IApplicationCapabilities appCaps)
        {
            // A null source is refused here, because almost every member forwards to it.
            _appCaps = appCaps ?? throw new ArgumentNullException(nameof(appCaps));
        }

        public event EventHandler<object> TilesPersonalizedMessage;

        public Services Entitlements { get; private set; }

        public IDeviceVm CurrentDevice { get; private set; }

        public Task InitializeAsync(IDeviceManager deviceManager, ILogHelper logHelper, IAppStorage appStorage, IDeveloperSettings developerSettings)
        {
            _logger = logHelper;
            return _appCaps.InitializeAsync(deviceManager, logHelper, appStorage, developerSettings);
        }

        public void UpdateEntitlements(Services entitlements)
        {
            Entitlements = entitlements;
        }

        public async Task<List<IDeviceFunctionVm>> GetListAvailableFunctions(IDeviceVm currentDevice)
        {
            // Flattens the home groups, so the functions keep the group order and, within each
            // group, the tile order.
            return (await GetListAvailableGroups(currentDevice)).SelectMany(g => g.Items).ToList();
        }

        public Task<List<IFunctionalGroupVm>> GetListAvailableGroups(IDeviceVm currentDevice)
        {
            return GetGroups(currentDevice, null);
        }

        public Task<List<IFunctionalGroupVm>> GetListAvailableMasterDetailGroups(IDeviceVm currentDevice, string forMasterGroup)
        {
            return GetGroups(currentDevice, forMasterGroup);
        }

        public Task<List<AppItem>> GetSupportedAppItems()
        {
            return _appCaps.GetSupportedAppItems();
        }

        /// <summary>
        /// The user's tile order, with the tiles Personalize does not offer hidden.
        /// </summary>
        public async Task<SortedTiles> GetListToPersonalize(string currentRegion)
        {
            var tiles = await _appCaps.GetSortedTiles();
            foreach (var tile in tiles?.Tiles ?? new List<FunctionTile>())
            {
                // Sets IsToggleHidden on the very tile objects GetSortedTiles returned; a null
                // result is returned as null.
                tile.IsToggleHidden = tile.HideInPersonalize;
            }
            return tiles;
        }

        public async Task UpdatePersonalizeTiles(SortedTiles oldTiles, SortedTiles newTiles, Dictionary<int, FunctionTile> hiddenTiles, bool publishEvent = false)
        {
            // The event fires only after the update completes and only when the caller asks for
            // it, with the new tiles as its argument.
            await _appCaps.UpdateTiles(oldTiles, newTiles, hiddenTiles);
            if (publishEvent)
            {
                TilesPersonalizedMessage?.Invoke(this, newTiles);
            }
        }

        public IExtensionCommand GetCommandFromPageId(PageId pageId)
        {
            // Returns the first match across all extensions, in extension order, or null when no
            // command has that page.
            return _appCaps.ExtensionCapabilities.SelectMany(e => e.Commands).FirstOrDefault(c => c.CommandPageType == pageId);
        }

        public IExtensionCommand GetCommandFromCommandKeyName(string commandName)
        {
            return _appCaps.ExtensionCapabilities.SelectMany(e => e.Commands).FirstOrDefault(c => c.KeyName == commandName);
        }

        public IExtensionCommand GetSpecifiedCommandForGroup(string groupName, string commandName)
        {
            // Null when no extension has groupName or when that extension has no commandName
            // command.
            return _appCaps.ExtensionCapabilities.FirstOrDefault(e => e.KeyName == groupName)?.Commands.FirstOrDefault(c => c.KeyName == commandName);
        }

        public Task<SortedTiles> ReadSortedTilesList()
        {
            return _appCaps.GetSortedTiles();
        }

        public Task<bool> CheckSupportedRegionForSoftFax(string currentRegion, bool onlyHome = false)
        {
            throw new NotImplementedException();
        }

        public void SetPrerequisites(string homeGeographicRegionUpper, int countOfCarouselItems, Setting virtualAlertPromoOptinSetting,
            IAutoReplenishmentService autoReplenishmentService, IConnectionHelper connectionHelper, bool isWebCamPresent,
            bool doesDeviceSupportFaxAndIsEnabled, bool isCurrentRegionIiSupported, bool isCurrentRegionHpcSupported,
            bool isAnyWizardSupported, bool isAuthorizedPrinter, bool isLegacyUser, bool isUserOnboardingDone)
        {
            throw new NotImplementedException();
        }

        private async Task<List<IFunctionalGroupVm>> GetGroups(IDeviceVm currentDevice, string masterDetailGroup)
        {
            _logger?.LogEnter(masterDetailGroup);
            CurrentDevice = currentDevice;
            // A null supported list counts as empty, so every group ends up empty and no groups
            // are returned.
            var supported = await _appCaps.GetSupportedAppItems() ?? new List<AppItem>();
            // Side-menu groups ignore the user's tiles: with an empty order no tile is found,
            // nothing is hidden, and every FindIndex gives -1.
            var order = masterDetailGroup == null ? (await _appCaps.GetSortedTiles())?.Tiles ?? new List<FunctionTile>() : new List<FunctionTile>();
            var groups = new List<IFunctionalGroupVm>();
            foreach (var group in _appCaps.AppItems?.Groups?.Where(g => g.MasterDetailGroup == masterDetailGroup) ?? Enumerable.Empty<Group>())
            {
                var functions = new List<IDeviceFunctionVm>();
                // Items are kept by Contains, so AppItem equality decides which ones are
                // supported.
                foreach (var item in group.GroupedItems.Where(supported.Contains))
                {
                    // An item with no tile for its SortId is kept; only a tile that is present and
                    // turned off hides the item.
                    var tile = order.FirstOrDefault(t => t.SortId == item.SortId);
                    var extension = _appCaps.ExtensionCapabilities.FirstOrDefault(e => e.Commands.Any(c => c.KeyName == item.SortId));
                    // SmartSecurity is hidden unless the device model reports support as true; a
                    // missing device or model also hides it.
                    var unsupported = item.SortId == "SmartSecurity" && currentDevice?.DeviceModel?.IsSmartSecuritySupported != true;
                    if ((tile != null && !tile.IsToggleEnabled) || extension == null || unsupported)
                    {
                        continue;
                    }
                    // First cannot fail here, because extension was chosen for having a command
                    // with this key.
                    var command = extension.Commands.First(c => c.KeyName == item.SortId);
                    // Writes the extension name onto the shared AppItem, so later readers of the
                    // item see it.
                    item.Extension = extension.KeyName;
                    var title = new ExtensionCapabilitiesVm(extension).GetTitle(command);
                    functions.Add(new DeviceFunctionVm(command.ImageResourceUri, title, command, item, command.CommandPageType, item.SortId, currentDevice?.DeviceModel, false));
                }
                // Functions with a tile sort by that tile's position, and the rest go last in
                // group order because OrderBy is stable. With tiles [Scan, Print] and functions
                // Print, Fax, Scan, the result is Scan, Print, Fax.
                var sorted = functions.OrderBy(f => order.FindIndex(t => t.SortId == f.SortId) is int i && i >= 0 ? i : int.MaxValue).ToList();
                // Groups left with no functions are not returned.
                if (sorted.Count > 0)
                {
                    groups.Add(new FunctionalGroupVm(group, new ObservableCollection<IDeviceFunctionVm>(sorted))
                    {
                        Title = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString(group.ResourceId)
                    });
                }
            }
            _logger?.LogExit($"{groups.Count} groups");
            return groups;
        }
    }
}
