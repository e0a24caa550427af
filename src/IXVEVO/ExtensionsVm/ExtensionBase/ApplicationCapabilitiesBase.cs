/*
 * Supplies a host application's extension plugins, its list of app items and its ordered set of
 * function tiles. Extension instances come from lazy factories and get their commands from an
 * extension XML document once InitializeAsync has stored the device, log, storage and settings
 * services. App items are read from an XML loader and filtered by the office-mode setting. Tile
 * order is merged from a locally saved file and an app-supplied file by version, and user edits
 * are merged back and saved. A static semaphore serialises reads and writes of the local tile
 * file, and the storage and settings services are used without null checks, so InitializeAsync is
 * called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System.Xml.Serialization;
using System.Globalization;


namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    /// <summary>
    /// Derived classes supply the plugin factories and file system; callers set the XML loader
    /// delegates before calling InitializeAsync, GetSupportedAppItems or GetSortedTiles.
    /// </summary>
    public abstract class ApplicationCapabilitiesBase : IApplicationCapabilities
    {
        /// <summary>
        /// Each Lazy creates its plugin on first Value access; the ExtensionCapabilities getter is
        /// what forces these values.
        /// </summary>
        private readonly IEnumerable<Lazy<IExtensionCapabilities>> _extensionCapabilitiesFactory;
        /// <summary>
        /// Filled either by the ExtensionCapabilities getter with every factory instance or by
        /// InitializeAsync; its emptiness decides whether either fills it.
        /// </summary>
        private readonly List<IExtensionCapabilities> _extensionCapabilities;
        protected readonly IHPFileSystem _fileSys;
        private IDeviceManager _deviceManager;
        private ILogHelper _logHelper;
        private IAppStorage _appStorage;
        private IDeveloperSettings _devSettings;
        /// <summary>
        /// Static, so one lock is shared by every instance of every derived class; SemaphoreSlim is
        /// used because the guarded storage calls are awaited, which a lock statement does not
        /// allow.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreLock = new SemaphoreSlim(1, 1);

        protected ApplicationCapabilitiesBase(IEnumerable<Lazy<IExtensionCapabilities>> extensionCapabilitiesFactory, IHPFileSystem fileSys)
        {
            if (extensionCapabilitiesFactory == null)
            {
                throw new ArgumentNullException("extensionCapabilitiesFactory");
            }
            _extensionCapabilitiesFactory = extensionCapabilitiesFactory;
            // The list is created before the file system check, but a null file system still
            // aborts construction, so a half-built object never escapes.
            _extensionCapabilities = new List<IExtensionCapabilities>();

            if (fileSys == null)
            {
                throw new ArgumentNullException("fileSys");
            }
            _fileSys = fileSys;
        }

        public List<IExtensionCapabilities> ExtensionCapabilities
        {
            get
            {
                // Only an empty list is filled, so the factories are enumerated once; if they
                // yield nothing, every later get enumerates them again and still returns an empty
                // list.
                if (_extensionCapabilities.Count <= 0)
                {
                    foreach (var item in _extensionCapabilitiesFactory)
                    {
                        _extensionCapabilities.Add(item.Value);
                    }
                }
                return _extensionCapabilities;
            }
        }

        /// <summary>
        /// Returns the extension XML text that InitializeAsync parses; when null, no commands are
        /// created.
        /// </summary>
        public Func<Task<string>> ExtensionXmlLoader { get; set; }
        /// <summary>
        /// Returns the app items XML; when null, GetSupportedAppItems returns whatever AppItemsList
        /// already holds, which starts as null.
        /// </summary>
        public Func<Task<string>> AppItemsXmlLoader { get; set; }
        public ApplicationItems AppItems { get; private set; }
        public List<AppItem> AppItemsList { get; private set; }
        /// <summary>
        /// Awaited for its side effect only: its returned string is discarded, and the app tile
        /// configuration is then read from storage under NAME_APP_SORTED_ITEMS.
        /// </summary>
        public Func<Task<string>> SortedAppItemsXml { get; set; }
        public SortedTiles SortedTilesList { get; private set; }

        public async Task<List<AppItem>> GetSupportedAppItems()
        {
            if (AppItemsXmlLoader != null)
            {
                // Caches the result: the loader runs again only while the list is null or empty,
                // so an XML document that yields no items is reloaded on every call.
                if ((AppItemsList == null) || (AppItemsList?.Count <= 0))
                {
                    //deserialize
                    AppItemsList = LoadAppItems(await this.AppItemsXmlLoader());
                }
            }
            _logHelper?.LogInfo(LogLevel.Default, $"AppItems Loaded count={AppItemsList?.Count}");
            return AppItemsList;
        }

        public async Task<SortedTiles> GetSortedTiles()
        {
            // Not cached: each call rereads both tile files and may run the version merge and
            // save.
            SortedTilesList = await CheckVersionAndLoad();
            _logHelper?.LogInfo(LogLevel.Default, $"SortedTiles Loaded count={SortedTilesList?.Tiles?.Count}");
            return SortedTilesList;
        }

        /// <summary>
        /// Merges the user-edited visible tiles with the tiles hidden from the editor and saves the
        /// result when anything changed, returning whether it saved. The keys of hiddenTiles are
        /// the positions those tiles take in the final list. A null list counts as -1 tiles.
        /// Example: with 5 old tiles, 3 new and 2 hidden, both checks pass; with 3 old and 4 new
        /// the call returns false, because tiles may not be added here.
        /// </summary>
        public async Task<bool> UpdateTiles(SortedTiles oldTiles, SortedTiles newTiles, Dictionary<int, FunctionTile> hiddenTiles)
        {
            _logHelper?.LogEnter();

            //DEBUG: some security checks
            int oldCount = -1, newCount = -1;
            if ((oldTiles != null) && (oldTiles.Tiles != null))
            {
                oldCount = oldTiles.Tiles.Count;
            }
            if ((newTiles != null) && (newTiles.Tiles != null))
            {
                newCount = newTiles.Tiles.Count;
            }

            if (oldCount < newCount)
            {
                _logHelper?.LogExit("newTiles cannot be added during update");
                return false;
            }
            if ((hiddenTiles != null) && (oldCount != (newCount + hiddenTiles.Count)))
            {
                _logHelper?.LogExit("oldCount not matching newCount + hidden during update");
                return false;
            }

            bool bNeedsUpdate = false;
            bool bHidden = false;

            // The result keeps the stored version and default order string; only SortType and the
            // tile list can change.
            SortedTiles finalTiles = new SortedTiles();
            finalTiles.SortType = oldTiles.SortType;
            finalTiles.Version = oldTiles.Version;
            finalTiles.DefaultSortOrder = oldTiles.DefaultSortOrder;
            finalTiles.Tiles = new List<FunctionTile>();

            
            //Reintegrate the hidden tiles
            int index, hiddenIndex, hiddenCount;
            // Hidden tiles are taken one at a time through ElementAt in the dictionary's
            // enumeration order, and each is placed only when its key equals the current final
            // length, so the merge relies on entries being enumerated by ascending key.
            KeyValuePair<int, FunctionTile> hiddenTile = new KeyValuePair<int, FunctionTile>();
            index = hiddenIndex = hiddenCount = 0; 
            if (hiddenTiles != null)
            {
                hiddenCount = hiddenTiles.Count;
                if (hiddenCount > 0)
                {
                    bHidden = true;
                    hiddenTile = hiddenTiles.ElementAt(hiddenIndex);
                }
            }

            // Both orders are flattened to strings such as "A, B, C, " so that a single string
            // comparison detects any reordering and the result can be compared with
            // DefaultSortOrder.
            StringBuilder sbnew = new StringBuilder();
            foreach( var item in newTiles.Tiles)
            {
                sbnew.Append(item.SortId + ", ");
            }
            _logHelper?.LogInfo(LogLevel.Debug, $"new sort order {sbnew.ToString()}");

            StringBuilder sbold = new StringBuilder();
            foreach (var item in oldTiles.Tiles)
            {
                sbold.Append(item.SortId + ", ");
            }
            _logHelper?.LogInfo(LogLevel.Debug, $"old sort order {sbold.ToString()}");

            bool bOppositeChange = false;
            // With equal counts no tiles can be hidden, because the earlier check then forces
            // hiddenTiles to be empty. Any difference in order therefore means the user reordered,
            // and the new list is taken as it is with a user sort type.
            if( (oldCount == newCount) && (sbold.ToString() != sbnew.ToString())) //opposite order
            {
                finalTiles.SortType = SortType.User;
                finalTiles.Tiles = newTiles.Tiles;
                bNeedsUpdate = true;
                bOppositeChange = true;
            }

            if (!bOppositeChange)
            {
                // Reached with different strings only when the counts differ, that is when tiles
                // are hidden. Any such difference marks the order as user-defined and forces a
                // save.
                if (sbold.ToString() != sbnew.ToString())
                {
                    finalTiles.SortType = SortType.User;
                    bNeedsUpdate = true;
                }
                // From here on, sbnew records the final merged order, hidden tiles included, for
                // the DefaultSortOrder comparison below.
                sbnew.Clear();
                
                foreach ( var item in newTiles.Tiles )
                {
                    //check if tiles hidden have to be added back in order
                    while (bHidden && (hiddenTile.Key == finalTiles.Tiles.Count))
                    {
                        finalTiles.Tiles.Add(hiddenTile.Value);
                        sbnew.Append(hiddenTile.Value.SortId + ", ");
                        hiddenIndex++;
                        if (hiddenCount > hiddenIndex)
                            hiddenTile = hiddenTiles.ElementAt(hiddenIndex);
                        else
                            bHidden = false;
                    }

                    // The new and old lists are walked with the same index even though hidden
                    // tiles shift positions, so index never exceeds the old count. In the example
                    // above, C meets old B, which sends it to the mismatch branch.
                    var appTile = oldTiles.Tiles[index];
                    if (item.SortId == appTile.SortId)
                    {
                        //check all properties of UI for change
                        if (!bNeedsUpdate && (appTile.IsFeatureChangedByUser != item.IsFeatureChangedByUser))
                            bNeedsUpdate = true;
                        if (!bNeedsUpdate && (appTile.IsFeatureEnabledByUser != item.IsFeatureEnabledByUser))
                            bNeedsUpdate = true;

                        finalTiles.Tiles.Add(item);
                        sbnew.Append(item.SortId + ", ");
                    }
                    else  //remove tiles that are deprecated
                    {
                        // A mismatch always forces a save, but the new tile is kept only when
                        // exactly one old tile has its SortId. Tiles that are not in the old list,
                        // or whose SortId appears more than once there, are dropped.
                        bNeedsUpdate = true; //because we detect a missing archive
                        var collect = oldTiles.Tiles.Where(t => t.SortId.Equals(item.SortId));

                        if ((collect != null) && (collect.Count() == 1))
                        {
                            FunctionTile found = collect.First();

                            if (found != null)
                            {
                                finalTiles.Tiles.Add(item);
                                sbnew.Append(item.SortId + ", ");
                            }
                        }
                    }
                    index++;
                }
                //if item tiles still not saved
                if (bHidden)
                {
                    foreach (var item in hiddenTiles)
                    {
                        if (hiddenTile.Key >= finalTiles.Tiles.Count)
                        {
                            finalTiles.Tiles.Add(hiddenTile.Value);
                            sbnew.Append(hiddenTile.Value.SortId + ", ");
                            hiddenIndex++;
                            if (hiddenCount > hiddenIndex)
                                hiddenTile = hiddenTiles.ElementAt(hiddenIndex);
                            else
                                bHidden = false;
                        } 
                    }
                }
            }

            // A merged order that matches the stored default string switches the type back to
            // Default, so later version upgrades replace the order with the app's order again.
            if (finalTiles.DefaultSortOrder == sbnew.ToString())
                finalTiles.SortType = SortType.Default;

            // The save happens only on a detected change, and the same flag is returned, so a
            // false result means nothing was written.
            if (bNeedsUpdate)
                await SaveSortedTiles(finalTiles, NAME_SORTED_ITEMS);

            _logHelper?.LogExit($"return Final {sbnew.ToString()} tiles:{finalTiles.ToString()} changed:{bNeedsUpdate}");
            return bNeedsUpdate;
        }

        //local "persisted" SortedList we may have to compare with server app one
        const string NAME_SORTED_ITEMS = "SortedTiles.xml";
        /// <summary>
        /// Read after SortedAppItemsXml has run and never written by this class; it holds the tile
        /// configuration supplied with the app, while NAME_SORTED_ITEMS holds the user's saved
        /// copy.
        /// </summary>
        const string NAME_APP_SORTED_ITEMS = "app_sortedTiles.xml";

        /// <summary>
        /// Writes the tiles under the shared lock so that a save never overlaps a read of the local
        /// file in CheckVersionAndLoad. Storage errors are logged and swallowed, so callers cannot
        /// tell whether the save succeeded. Both callers pass a constant name, so the empty-name
        /// branch only logs.
        /// </summary>
        private async Task SaveSortedTiles(SortedTiles sortedTiles, string filename)
        {
            _logHelper?.LogEnter();

            if (!string.IsNullOrEmpty(filename))
            {
                await _semaphoreLock.WaitAsync();
                try
                {
                    _logHelper?.LogInfo(LogLevel.Debug, $"serialize: {sortedTiles}");
                    await _appStorage.SaveObject(filename, sortedTiles);
                }
                catch (Exception e)
                {
                    _logHelper?.LogException("SaveSortedTiles ", e);
                }
                finally
                {
                    _semaphoreLock.Release();
                }
            }
            else
            {
                _logHelper?.LogError("SaveSortedTiles failed NO PathToSave");
            }
            _logHelper?.LogExit();
        }

        /// <summary>
        /// Chooses which tile set to use. With no saved local tiles, the app tiles are returned.
        /// With local tiles but no app tiles, the local tiles are returned. When both exist, the
        /// versions are compared and a newer app version is merged into the local set, saved and
        /// returned. Null is returned when neither file has tiles, or when the local object has a
        /// null Tiles list, because that matches neither branch.
        /// </summary>
        private async Task<SortedTiles> CheckVersionAndLoad()
        {
            _logHelper?.LogEnter();

            SortedTiles localTiles = null;

            // Only the local file read is locked; the app file is read after the lock is released.
            await _semaphoreLock.WaitAsync();
            try
            {
                //1--------- Updated app with configured tiles from local configuration
                List<SortedTiles> localSortedTilesCollection = await _appStorage.Restore<SortedTiles>(NAME_SORTED_ITEMS);
                if ((localSortedTilesCollection != null) && localSortedTilesCollection.Any())
                {
                    // Storage returns a collection and only its first entry is used.
                    localTiles = localSortedTilesCollection.First<SortedTiles>();
                }
            }
            finally
            {
                _logHelper?.LogInfo(LogLevel.Debug, $"local file:{localTiles?.Tiles?.Count}");
                _semaphoreLock.Release();
            }

            SortedTiles appTiles = null;

            //2--------- New app configuration ( updated code in product)
            if (SortedAppItemsXml != null)
            {
                await SortedAppItemsXml(); //Save new configuration
            }

            List<SortedTiles> appSortedTilesCollection = await _appStorage.Restore<SortedTiles>(NAME_APP_SORTED_ITEMS);
            if ((appSortedTilesCollection != null) && appSortedTilesCollection.Any())
            {
                appTiles = appSortedTilesCollection.First<SortedTiles>();
            }

            _logHelper?.LogInfo(LogLevel.Debug, $"server app file:{appTiles?.Tiles?.Count}");

            //now check version and merge functions
            if ((localTiles == null) || (localTiles.Tiles?.Count == 0))
            {
                // No local Version return App config
                if ((appTiles != null) && (appTiles.Tiles.Count > 0))
                {
                    _logHelper?.LogExit($"return appTiles: {appTiles.Tiles?.Count()}");
                    return appTiles;
                }
            }
            else if (localTiles.Tiles?.Count > 0) //app has local configuration overriden
            {
                bool bCheckVersion = false;
                if ((appTiles != null) && (appTiles.Tiles?.Count > 0)) //there is any tiles in app configuration
                {
                    double localVersion = -1, appVersion = -1;
                    try
                    {
                        // Versions are parsed as invariant-culture doubles, so "1.10" equals 1.1
                        // and is lower than "1.2". A version that fails to parse stays at -1: an
                        // unparsable app version keeps the local tiles, and an unparsable local
                        // version triggers the merge.
                        localVersion = double.Parse(localTiles.Version, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        _logHelper?.LogException("caught exception", ex);
                    }

                    try
                    {
                        appVersion = double.Parse(appTiles.Version, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        _logHelper?.LogException("caught exception", ex);
                    }

                    // Equal versions keep the local tiles unchanged; only a strictly higher app
                    // version merges.
                    if (localVersion < appVersion)
                        bCheckVersion = true;
                    else
                    {
                        _logHelper?.LogExit($"return localTiles: {localTiles.Tiles?.Count()}");
                        return localTiles;
                    }
                }
                else
                {
                    _logHelper?.LogExit($"no apptiles return localTiles: {localTiles.Tiles?.Count()}");
                    return localTiles;
                }

                bool bListIdentical = false;
                bool bUpdate = false;

                if (bCheckVersion && (bListIdentical == false))
                {
                    bUpdate = true;

                    // The upgraded set takes its version and default order string from the app and
                    // keeps the local SortType, which selects the merge rule below.
                    SortedTiles newTiles = new SortedTiles(localTiles);
                    //special overrides for certification
                    newTiles.SortType = localTiles.SortType;
                    newTiles.Version = appTiles.Version;
                    newTiles.DefaultSortOrder = appTiles.DefaultSortOrder;
                    newTiles.Tiles = new List<FunctionTile>();

                    // With a default order, the app list and its order replace the local ones.
                    // Only the two user flags are carried over, from the single local tile with
                    // the same SortId; tiles that are new in the app keep their app flags.
                    if (localTiles.SortType == SortType.Default)
                    {
                        //default the order and properties are bound to service so get the new features if exist
                        if ((appTiles.Tiles != null) && (appTiles.Tiles.Count > 0))
                        {
                            foreach (var appTile in appTiles.Tiles)
                            {
                                newTiles.Tiles.Add(appTile);

                                var collect = localTiles.Tiles.Where(t => t.SortId.Equals(appTile.SortId));

                                if ((collect != null) && (collect.Count() == 1))
                                {
                                    FunctionTile found = collect.First();

                                    if (found != null)
                                    {
                                        appTile.IsFeatureChangedByUser = found.IsFeatureChangedByUser;
                                        appTile.IsFeatureEnabledByUser = found.IsFeatureEnabledByUser;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        StringBuilder sbappnew = new StringBuilder();
                        if ((appTiles.Tiles != null) && (appTiles.Tiles.Count > 0))
                        {
                            foreach (var appTile in appTiles.Tiles)
                            {
                                sbappnew.Append(appTile.SortId + ", ");
                            }
                        }
                        _logHelper?.LogInfo(LogLevel.Debug, $"new app sort order {sbappnew.ToString()}");

                        //keep the user order, refresh the tile properties from app configuration
                        if ((localTiles.Tiles != null) && (localTiles.Tiles.Count > 0))
                        {
                            foreach (var localTile in localTiles.Tiles)
                            {
                                var collect = appTiles.Tiles.Where(t => t.SortId.Equals(localTile.SortId));

                                if ((collect != null) && (collect.Count() == 1))
                                {
                                    FunctionTile found = collect.First();

                                    if (found != null)
                                    {
                                        localTile.ResourceId = found.ResourceId;
                                        localTile.IsFeatureEnabledByDefault = found.IsFeatureEnabledByDefault;
                                        localTile.HidePerRegion = found.HidePerRegion;
                                        localTile.IsService = found.IsService;
                                        localTile.HideInPersonalize = found.HideInPersonalize;
                                    }
                                    newTiles.Tiles.Add(localTile);
                                }
                            }
                        }

                        //are both list having a different number of tiles ?
                        bool bDifferentTilesNumber = false;
                        // Only a difference in count triggers the insertion of new app tiles; a
                        // set with equal counts but different members is left as it is.
                        if( appTiles.Tiles?.Count != newTiles.Tiles?.Count)
                        {
                            bDifferentTilesNumber = true;
                        }


                        //if different number of tiles insert the new ones
                        if (bDifferentTilesNumber)
                        {
                            int localNumber = newTiles.Tiles.Count;
                            int appNumber = appTiles.Tiles.Count;

                            //insert newly added tiles if any in the 'local' list.
                            for (int index = 0; index < appNumber; index++)
                            {
                                if (!((localNumber > index) && (newTiles.Tiles[index].SortId == appTiles.Tiles[index].SortId)))
                                {
                                    if (!newTiles.Tiles.Where(t => t.SortId.Equals(appTiles.Tiles[index].SortId)).Any())
                                    { 
                                        if (index < newTiles.Tiles.Count)
                                        {
                                            newTiles.Tiles.Insert(index, appTiles.Tiles[index]);
                                        }
                                        else
                                        {
                                            newTiles.Tiles.Add(appTiles.Tiles[index]);
                                        }
                                    }
                                }
                            }

                            // This order string has no trailing separator, unlike the one built in
                            // UpdateTiles; equality with DefaultSortOrder resets the type to
                            // Default.
                            string sLastOrder = string.Join(", ", newTiles.Tiles.Select(t => t.SortId));
                            _logHelper?.LogInfo(LogLevel.Debug, $"last order = {sLastOrder}");
                            if (newTiles.DefaultSortOrder == sLastOrder.ToString())
                                newTiles.SortType = SortType.Default;
                        }
                    }
                    // Every upgrade is saved at once, so the next call sees equal versions and
                    // returns the local file without merging again.
                    await SaveSortedTiles(newTiles, NAME_SORTED_ITEMS);

                    bUpdate = false;
                    _logHelper?.LogExit($"return upgraded newTiles: {newTiles}");
                    return newTiles;
                }
            }
            _logHelper?.LogExit($"!!ERROR return null something unexpected happened");
            return null;
        }

        /// <summary>
        /// The services are stored on every call, but extension commands are loaded only while the
        /// plugin list is empty. If ExtensionCapabilities was read earlier, the list is already
        /// filled from the factories and no commands are created from the XML.
        /// </summary>
        public async Task InitializeAsync(IDeviceManager deviceManager, ILogHelper logHelper, IAppStorage appStorage, IDeveloperSettings developerSettings)
        {
            this._deviceManager = deviceManager;
            this._logHelper = logHelper;
            this._appStorage = appStorage;
            this._devSettings = developerSettings;

            if (_extensionCapabilities.Count <= 0)
            {
                if (null != ExtensionXmlLoader)
                {
                    // LoadExtensions reads ExtensionCapabilities, which fills this list with every
                    // factory instance before the returned plugins are added. The returned plugins
                    // are those same instances, so the Contains check stops duplicates, and the
                    // list ends up holding all plugins, not only the configured ones.
                    var extensions = this.LoadExtensions(await this.ExtensionXmlLoader());
                    foreach (var extension in extensions)
                    {
                        if (!this._extensionCapabilities.Contains(extension))
                        {
                            this._extensionCapabilities.Add(extension);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the extension XML and, when its Title matches, finds each configured plugin by
        /// the full name of its runtime type and appends one command per configured entry, built
        /// from the entry's name/value properties. A parse error, a null command list or a
        /// duplicate property name throws inside the try; the exception is logged and the plugins
        /// collected so far are returned. A null string throws from the StringReader constructor,
        /// before the try.
        /// </summary>
        private List<IExtensionCapabilities> LoadExtensions(string fleetXmlContent)
        {
            List<IExtensionCapabilities> extensions = new List<IExtensionCapabilities>();
            using (StringReader reader = new StringReader(fleetXmlContent))
            {
                try
                {
                    var xmlSerializer = new XmlSerializer(typeof(ApplicationCapabilities));
                    var applicationCapabilities = xmlSerializer.Deserialize(reader) as ApplicationCapabilities;
                    if ((null != applicationCapabilities) && applicationCapabilities.Title == "IXVEVO Printer Control")
                    {
                        foreach (var extensionInitializer in applicationCapabilities.ExtensionInitializer)
                        {
                            var extensionCapability = this.ExtensionCapabilities.FirstOrDefault(extension =>
                                extension.GetType().FullName.Equals(extensionInitializer.ObjectType));
                            if (null != extensionCapability)
                            {
                                // Populate newly created commands in extension plugins
                                foreach (var command in extensionInitializer.Command)
                                {
                                    if (null != command)
                                    {
                                        var commandParams = new Dictionary<string, string>();

                                        if (null != command.Property)
                                        {
                                            foreach (var commandProperty in command.Property)
                                            {
                                                commandParams.Add(commandProperty.Name, commandProperty.Value);
                                            }
                                        }

                                        IExtensionCommand extCommand = extensionCapability.CreateCommand(command.Name, commandParams, this._deviceManager);
                                        extensionCapability.Commands.Add(extCommand);
                                    }
                                }
                                extensions.Add(extensionCapability);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("caught exception", ex);
                }
            }
            return extensions;
        }

        /// <summary>
        /// Parses the app items XML, keeps the whole document in AppItems and returns a flat list
        /// of items from all groups. With office mode on, an item is kept unless IsDisableForOem is
        /// set; otherwise only items with IsEnabled are kept. An item that is enabled but disabled
        /// for OEM is therefore listed only when office mode is off. Parse errors are logged and
        /// give a partial or empty list.
        /// </summary>
        private List<AppItem> LoadAppItems(string appItemsXmlContent)
        {
            List<AppItem> appItems = new List<AppItem>();
            using (StringReader reader = new StringReader(appItemsXmlContent))
            {
                try
                {
                    var xmlSerializer = new XmlSerializer(typeof(ApplicationItems));
                    AppItems = xmlSerializer.Deserialize(reader) as ApplicationItems;
                    if ((AppItems != null) && AppItems.Groups != null && AppItems.Groups.Count > 0)
                    {
                        foreach (Group group in this.AppItems.Groups)
                        {
                            if (group != null)
                            {
                                foreach (var item in group.GroupedItems)
                                {
                                    if (this._devSettings.IsOfficeModeOn)
                                    {
                                        if (!item.IsDisableForOem)
                                        {
                                            appItems.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        if (item.IsEnabled)
                                        {
                                            appItems.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("caught exception", ex);
                }
            }
            return appItems;
        }

        /// <summary>
        /// Deserialises one SortedTiles object from XML text; both null input and a failed
        /// deserialisation give null.
        /// </summary>
        private SortedTiles LoadSortedItems(string xmlContent)
        {
            SortedTiles sortedItems = null;

            if (xmlContent != null)
            {
                using (StringReader reader = new StringReader(xmlContent))
                {
                    try
                    {
                        var xmlSerializer = new XmlSerializer(typeof(SortedTiles));
                        sortedItems = xmlSerializer.Deserialize(reader) as SortedTiles;

                        _logHelper?.LogInfo(LogLevel.Debug, $"deserialize: {sortedItems}");

                    }
                    catch (Exception ex)
                    {
                        _logHelper?.LogException(" failed to deserialize ", ex);
                    }
                }
            }
            return sortedItems;
        }
    }
}
