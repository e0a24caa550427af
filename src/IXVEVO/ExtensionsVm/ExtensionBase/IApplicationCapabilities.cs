/*
 * Declares what an application object exposes for its extensions and home-screen items. It is set
 * up through InitializeAsync with device, logging, storage and developer-settings services. It
 * offers its capabilities and app item lists, and has async queries for the supported items and
 * sorted tiles plus an update that takes the old tiles, the new tiles and the hidden tiles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;


namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public interface IApplicationCapabilities
    {
        List<IExtensionCapabilities> ExtensionCapabilities { get; }

        List<AppItem> AppItemsList { get; }
        ApplicationItems AppItems { get; }

        Task InitializeAsync(IDeviceManager deviceManager, ILogHelper logHelper, IAppStorage appStorage, IDeveloperSettings developerSettings);

        /// <summary>
        /// The XML loaders are settable async delegates, so the source of the XML text is supplied
        /// from outside the implementation.
        /// </summary>
        Func<Task<string>> ExtensionXmlLoader { get; set; }
        Func<Task<string>> AppItemsXmlLoader { get; set; }
        Func<Task<string>> SortedAppItemsXml { get; set; }
        Task<List<AppItem>> GetSupportedAppItems();
        Task<SortedTiles> GetSortedTiles();
        Task<bool> UpdateTiles(SortedTiles oldTiles, SortedTiles newTiles, Dictionary<int, FunctionTile> hiddenTiles);
    }
}
