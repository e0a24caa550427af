/*
 * Keeps a user's saved shortcuts in a shared vault, turns them into view models the UI can bind
 * to, and turns the user's edits back into smart-task records for saving and running. The
 * constructor builds a helper that owns the vault, session and job service clients, then passes
 * those clients on to a session manager and a job manager. Most public methods check the logon
 * access code, send it as a bearer token, and call a client or manager. Loading refills the
 * Shortcuts collection in place and then re-sorts it by the sort option saved in app settings.
 * Enum helpers map display strings and service enum values onto the app's own option enums.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

using Newtonsoft.Json;

using IXVEVO.OMP;
using IXVEVO.SmartTasks;
using IXVEVO.SmartAppVm;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Holds the loaded shortcut list and the option lookup tables that the view models read.
    /// SetVersionString and SetAppStorageFile should be called before any sort is saved or read,
    /// because both of those operations pass these values to the app settings store.
    /// </summary>
    public class ShortcutsManager : IShortcutsManager
    {
        /// <summary>
        /// Bound list of shortcuts. LoadShortcuts and DeleteShortcut change it in place.
        /// SortShortcuts replaces it with a new sorted collection, so a UI holding the old instance
        /// sees it cleared.
        /// </summary>
        public ObservableCollection<ShortcutViewModel> Shortcuts { get; private set; }
        /// <summary>
        /// Display strings of the color options, in enum declaration order. These are the keys of
        /// ColorCollectionDict.
        /// </summary>
        public List<string> ColorList { get; private set; }
        public List<string> DuplexList { get; private set; }
        public List<string> OcrFileTypeList { get; private set; }
        public List<string> OcrSupportedLanguageList { get; private set; }
        public List<string> DefaultFileTypeList { get; private set; }

        /// <summary>
        /// Maps each untranslated display name to its OCR language. The constructor builds this
        /// table without localization, unlike the four tables below it.
        /// </summary>
        public Dictionary<string, OcrLanguages> OcrSupportedLanguageCollectionDict { get; private set; }
        /// <summary>
        /// Maps localized display names to enum values. LoadShortcuts uses this table in reverse,
        /// matching on the value to find the label for a stored color.
        /// </summary>
        public Dictionary<string, ColorOptions> ColorCollectionDict { get; private set; }
        public Dictionary<string, DuplexOptions> DuplexCollectionDict { get; private set; }
        public Dictionary<string, OcrDocumentTypes> OcrFileTypeCollectionDict { get; private set; }
        public Dictionary<string, DefaultDocumentTypes> DefaultFileTypeCollectionDict { get; private set; }

        /// <summary>
        /// Recomputed on every read from the current system language and region, so a change of
        /// system locale shows up without rebuilding the manager.
        /// </summary>
        public OcrLanguages DefaultLocale { get { return GetDefaultLanguageForOcr(); } }

        public void SetVersionString(string versionString)
        {
            _versionString = versionString;
        }

        public void SetAppStorageFile(string appStorageFile)
        {
            _storageFile = appStorageFile;
        }

        /// <summary>
        /// Vault class name under which shortcuts are both listed and created.
        /// </summary>
        public const string SHORTCUT_CLASSNAME = "hp_shortcut";

        /// <summary>
        /// Version stamp written into every shortcut, smart task and authorization request. It is
        /// also handed to the job manager.
        /// </summary>
        public const string TENZING_VERSION = "1.0.0";

        private readonly ILogHelper _logger;
        private readonly SmartTaskJobManager _smartTaskJobManager;
        private readonly SmartTaskSessionManager _smartTaskSessionManager;
        private readonly IHPSystemUtilities _sysUtils;
        private readonly IHPFileSystem _fileSystem;
        private readonly IResourceInstance _resourceInstance;
        private IAppSettings _appSettings;
        private string _versionString;
        private string _storageFile;
        private ISmartTaskHelper _smartTaskHelper;
        /// <summary>
        /// Page size for vault listing. For example, 120 stored shortcuts are read in three
        /// requests at offsets 0, 50 and 100.
        /// </summary>
        private const int MaxItemsToRead = 50;

        public ISmartTaskHelper SmartTaskHelper
        {
            get
            {
                return _smartTaskHelper;
            }
            set
            {
                if (_smartTaskHelper != null)
                {
                    _smartTaskHelper = value;
                }
            }
        }

        /// <summary>
        /// Calls the factory three times so the smart-task service, the token service and the
        /// resource downloader each get their own HTTP provider, all logging through the same
        /// logger. A null factory throws before anything else happens. A null sysUtil throws only
        /// after the providers exist. The helper has to be built before the job and session
        /// managers, because they take its Tenzing and Session clients. The session manager also
        /// shares the smart-task HTTP provider with the helper.
        /// </summary>
        public ShortcutsManager(Func<IHttpProvider> httpProviderFactory, ILogHelper logger, IHPSystemUtilities sysUtil, IHPFileSystem fileSystem, IAppSettings appSettings)
        {
            if (httpProviderFactory == null)
            {
                throw new ArgumentNullException("httpProviderFactory");
            }

            logger?.LogEnter();
            var httpForSmartTasksSvc = httpProviderFactory.Invoke();
            httpForSmartTasksSvc.Logger = logger;
            var httpForTokenSvc = httpProviderFactory.Invoke();
            httpForTokenSvc.Logger = logger;

            var httpForResourceDownloader = httpProviderFactory.Invoke();
            httpForResourceDownloader.Logger = logger;

            _logger = logger;
            _sysUtils = sysUtil ?? throw new ArgumentNullException(nameof(sysUtil));
            _fileSystem = fileSystem;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
            _appSettings = appSettings;

            _smartTaskHelper = new SmartTaskHelper(httpForSmartTasksSvc, httpForTokenSvc, httpForResourceDownloader, sysUtil, fileSystem, logger);
            Shortcuts = new ObservableCollection<ShortcutViewModel>();
            _smartTaskJobManager = new SmartTaskJobManager(_smartTaskHelper.TenzingSwaggerClient, TENZING_VERSION, logger);
            _smartTaskSessionManager = new SmartTaskSessionManager(httpForSmartTasksSvc, _smartTaskHelper.SessionSwaggerClient, logger);

            // Each enum becomes a map from display name to value plus a list of its keys. Two
            // members with the same display text would make CreateCollection throw while the
            // manager is being constructed.
            ColorCollectionDict = CreateCollection<ColorOptions>().ToDictionary(kv => kv.Key, kv => (ColorOptions)kv.Value);
            ColorList = ColorCollectionDict.Keys.ToList();

            DuplexCollectionDict = CreateCollection<DuplexOptions>().ToDictionary(kv => kv.Key, kv => (DuplexOptions)kv.Value);
            DuplexList = DuplexCollectionDict.Keys.ToList();

            OcrFileTypeCollectionDict = CreateCollection<OcrDocumentTypes>().ToDictionary(kv => kv.Key, kv => (OcrDocumentTypes)kv.Value);
            OcrFileTypeList = OcrFileTypeCollectionDict.Keys.ToList();

            DefaultFileTypeCollectionDict = CreateCollection<DefaultDocumentTypes>().ToDictionary(kv => kv.Key, kv => (DefaultDocumentTypes)kv.Value);
            DefaultFileTypeList = DefaultFileTypeCollectionDict.Keys.ToList();

            // Passing false keeps the raw display names as keys, so OCR language labels are not
            // run through the resource strings.
            OcrSupportedLanguageCollectionDict = CreateCollection<OcrLanguages>(false).ToDictionary(kv => kv.Key, kv => (OcrLanguages)kv.Value);
            OcrSupportedLanguageList = OcrSupportedLanguageCollectionDict.Keys.ToList();

            _logger?.LogExit();
        }
        #region Session Manager
        /// <summary>
        /// Hands session evaluation straight to the session manager, using the device and device
        /// manager supplied by the caller.
        /// </summary>
        public async Task<Session> EvaluateSessionSupportAsync(ILogonService logonService, DeviceDataContract currentDevice, IDeviceManager deviceManager)
        {
            return await _smartTaskSessionManager.EvaluateSessionSupport(logonService, currentDevice, deviceManager);
        }

        /// <summary>
        /// Converts the session manager's result to a bool: any non-null result counts as success.
        /// </summary>
        public async Task<bool> EnableSyncing(ILogonService logonService, DeviceDataContract currentDevice, IDeviceManager deviceManager)
        {
            _logger?.LogEnter($"ddc:{currentDevice}");
            var ret = await _smartTaskSessionManager.EnableSyncing(logonService, currentDevice, deviceManager) != null;
            _logger?.LogExit();
            return ret;
        }

        /// <summary>
        /// The device manager argument is not forwarded. Only the logon service and device reach
        /// the session manager.
        /// </summary>
        public async Task<bool> DisableSyncing(ILogonService logonService, DeviceDataContract currentDevice, IDeviceManager deviceManager)
        {
            return await _smartTaskSessionManager.DisableSyncing(logonService, currentDevice);
        }

        public async Task<Session> GetExistingSession(ILogonService logonService, DeviceDataContract currentDevice)
        {
            return await _smartTaskSessionManager.GetSession(logonService, currentDevice);
        }

        /// <summary>
        /// Does nothing when the list is empty or null. The option and order arrive as separate
        /// values, and when saving is requested they are concatenated into a single settings
        /// string. For example, Name with Descending is stored as "NameDescending", which is
        /// exactly the form LoadShortcuts switches on later.
        /// </summary>
        public async void SortShortcuts(SortOption sortOption, SortOrder sortOrder, bool saveSortOrder)
        {
            List<ShortcutViewModel> sortedShortcuts = null;

            if (Shortcuts?.Count > 0)
            {
                _logger?.LogEnter("SortShortcuts");

                if (sortOption.Equals(SortOption.CreatedAt))
                {
                    if (sortOrder.Equals(SortOrder.Ascending))
                    {
                        // Ordering is on CreatedAt, the vault creation time that LoadShortcuts
                        // copies from each item.
                        sortedShortcuts = Shortcuts.OrderBy(d => d.CreatedAt).ToList();
                    }
                    else if (sortOrder.Equals(SortOrder.Descending))
                    {
                        sortedShortcuts = Shortcuts.OrderByDescending(d => d.CreatedAt).ToList();
                    }
                }

                else if (sortOption.Equals(SortOption.Name))
                {
                    if (sortOrder.Equals(SortOrder.Ascending))
                    {
                        // Title ordering uses LINQ's default string comparer.
                        sortedShortcuts = Shortcuts.OrderBy(d => d.Title).ToList();
                    }
                    else if (sortOrder.Equals(SortOrder.Descending))
                    {
                        sortedShortcuts = Shortcuts.OrderByDescending(d => d.Title).ToList();
                    }
                }

                ObservableCollection<ShortcutViewModel> sortedCollection = new ObservableCollection<ShortcutViewModel>(sortedShortcuts);

                // The old collection is cleared before the property is reassigned. Anything still
                // bound to the old instance therefore sees an empty list rather than a stale one.
                Shortcuts?.Clear();

                Shortcuts = sortedCollection;

                if (saveSortOrder)
                {
                    // The setting is written to the file and version given earlier through
                    // SetAppStorageFile and SetVersionString.
                    await _appSettings.SaveAppSetting(_storageFile, _versionString, "SmartTaskSortOrder", sortOption + sortOrder.ToString());
                }

                _logger?.LogExit("SortShortcuts");
            }
        }
        #endregion
        #region Tenzing
        /// <summary>
        /// Empties Shortcuts and rebuilds it from the vault, one page at a time. Returns false
        /// without loading anything if the logon service or its access code is missing.
        /// ApiException and TaskCanceledException are rethrown so callers can react to service or
        /// timeout failures. Any other exception is logged and reported as false, which can leave a
        /// partly filled list.
        /// </summary>
        public async Task<bool> LoadShortcuts(ILogonService logonService, SmartTasksMainViewModel stmainvm, bool saveSortOrder)
        {
            try
            {
                _logger?.LogEnter("LoadShortcuts");
                if (logonService == null || string.IsNullOrEmpty(logonService.AccessCode))
                {
                    _logger?.LogExit("error Invalid logon credentials");
                    return false;
                }

                // The bearer token is set as a default header on the vault client, so it also
                // applies to later calls through the same client.
                Shortcuts.Clear();
                _smartTaskHelper.VaultSwaggerClient.Client.AddDefaultRequestHeader("Authorization", "Bearer " + logonService.AccessCode);

                var readMore = true;
                var offset = 0;
                while (readMore)
                {
                    var resp = await _smartTaskHelper.VaultSwaggerClient.GetVaultObjectsByClassUsingGETAsync(SHORTCUT_CLASSNAME, null, null, MaxItemsToRead, null, offset, null, null, null);
                    // Reset before each check: a non-200 status, a missing result or missing items
                    // all end the loop. Only a "Next" link in the response keeps paging.
                    readMore = false;
                    if (resp.StatusCode == 200 && resp.Result != null)
                    {
                        var itemsRead = resp.Result.__items != null ? resp.Result.__items : null;
                        if (itemsRead != null)
                        {
                            readMore = resp.Result.__links?.Any(l => l.Rel == VaultLinkRel.Next) ?? false;
                            // The offset advances by the number of items actually returned rather
                            // than by the page size. For example, pages of 50 and then 20 give
                            // offsets 50 and then 70.
                            offset += itemsRead.Count;
                            if (itemsRead.Any())
                            {
                                foreach (var vaultItem in itemsRead)
                                {
                                    var shortcut = JsonConvert.DeserializeObject<Shortcut>(vaultItem.__item.ToString());
                                    // Skips items that do not deserialize and items whose Title
                                    // exactly matches an already loaded shortcut, so only the
                                    // first of any duplicate-titled entries is kept.
                                    if (shortcut != null && !Shortcuts.Any(s => s.Title.Equals(shortcut.Title)))
                                    {
                                        // The embedded smart task is read from its JSON text a
                                        // second time, as its own type, so destinations and file
                                        // handling can be built from it.
                                        var st = JsonConvert.DeserializeObject<SmartTask>(shortcut.SmartTask.ToString());
                                        var destinations = ConstructSelectedShortcutDestinations(st, stmainvm);
                                        var docFileHandling = ConstructDocumentFileHandling(st);
                                        var shortcutViewModel = new ShortcutViewModel(stmainvm, shortcut) { Title = shortcut.Title, BaseFileName = st.FileName, Uuid = shortcut.Id, VaultItemId = vaultItem.__id, CreatedAt = vaultItem.__created, Destinations = destinations, DocumentHandling = docFileHandling };
                                        if (destinations != null)
                                        {
                                            // Reverse lookup from the stored numeric color and
                                            // duplex values to their localized labels.
                                            // FirstOrDefault gives a null key when no option
                                            // matches.
                                            var colorTextString = ColorCollectionDict.FirstOrDefault(x => (int)x.Value == (int)destinations.Print?.Color).Key;
                                            var duplexTextString = DuplexCollectionDict.FirstOrDefault(x => (int)x.Value == (int)destinations.Print?.Duplex).Key;
                                            shortcutViewModel.GenerateDestinationStrings(colorTextString, duplexTextString);
                                        }
                                        Shortcuts.Add(shortcutViewModel);
                                        _logger?.LogInfo($"LoadShortcuts : added {shortcutViewModel}");
                                    }
                                }

                                // The saved sort is reapplied after every page that contains
                                // items. A null or unrecognized setting matches no case and leaves
                                // the vault's order unchanged.
                                var sortOption = await GetCurrentSortOrder();

                                switch(sortOption)
                                {
                                    case "NameAscending":
                                        SortShortcuts(SortOption.Name, SortOrder.Ascending, saveSortOrder);
                                        break;
                                    case "NameDescending":
                                        SortShortcuts(SortOption.Name, SortOrder.Descending, saveSortOrder);
                                        break;
                                    case "CreatedAtAscending":
                                        SortShortcuts(SortOption.CreatedAt, SortOrder.Ascending, saveSortOrder);
                                        break;
                                    case "CreatedAtDescending":
                                        SortShortcuts(SortOption.CreatedAt, SortOrder.Descending, saveSortOrder);
                                        break;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logger?.LogException("LoadShortcuts", e);
                if (e is ApiException || e is TaskCanceledException)
                {
                    throw;
                }
                return false;
            }
            finally
            {
                _logger?.LogExit("LoadShortcuts");
            }
        }

        /// <summary>
        /// Returns the saved sort string, such as "CreatedAtAscending", or null if the setting or
        /// its value is absent.
        /// </summary>
        public async Task<string> GetCurrentSortOrder()
        {
            var appSettingSortOrder = await _appSettings.GetAppSetting(_storageFile, "SmartTaskSortOrder");
            if (appSettingSortOrder?.SettingValue != null && appSettingSortOrder.SettingValue != null)
            {
                return appSettingSortOrder.SettingValue;
            }
            return null;
        }

        /// <summary>
        /// Writes the shortcut to the vault. If the view model already has a vault item id, the
        /// existing item is updated. Otherwise a new item is created with a fresh GUID, and the
        /// view model receives that GUID as Uuid and the returned vault id as VaultItemId. Returns
        /// false when the logon is invalid. Otherwise it returns true unless an exception occurs,
        /// whatever status the service returned. Exception handling matches LoadShortcuts.
        /// </summary>
        public async Task<bool> SaveShortcut(ILogonService logonService, SmartTask smartTask, ShortcutViewModel selectedShortcut)
        {

            try
            {
                _logger?.LogEnter($"{selectedShortcut}");
                if (logonService == null || string.IsNullOrEmpty(logonService.AccessCode))
                {
                    _logger?.LogExit("error Invalid logon credentials");
                    return false;
                }

                var shortcut = new Shortcut
                {
                    Version = TENZING_VERSION,
                    ApplicationId = "smartapp",
                    SmartTask = smartTask,
                    Title = selectedShortcut.Title,
                    Id = selectedShortcut.Uuid
                };
                _smartTaskHelper.VaultSwaggerClient.Client.AddDefaultRequestHeader("Authorization", "Bearer " + logonService.AccessCode);
                var creatableVaultItem = new VaultDataCreatable
                {
                    __class = SHORTCUT_CLASSNAME,
                    __item = shortcut,
                    __appdomain = ""
                };

                if (!string.IsNullOrEmpty(selectedShortcut?.VaultItemId))
                {
                    _logger?.LogInfo($"{selectedShortcut}");
                    var respUpdate = await _smartTaskHelper.VaultSwaggerClient.UpdateVaultDataUsingPOSTAsync(selectedShortcut.VaultItemId, creatableVaultItem);
                }
                else
                {
                    // The new id is assigned after the vault payload has been built. It is set on
                    // the shortcut object that the payload's __item points to, and it is also
                    // copied to the view model so both agree.
                    shortcut.Id = Guid.NewGuid().ToString();
                    selectedShortcut.Uuid = shortcut.Id;
                    var respCreate = await _smartTaskHelper.VaultSwaggerClient.CreateVaultDataUsingPOSTAsync(creatableVaultItem);
                    if (respCreate != null && respCreate.StatusCode == 200 && respCreate.Result != null)
                    {
                        // VaultItemId is recorded only on a 200 response with a result. Without
                        // it, the next save of this view model creates another item instead of
                        // updating this one.
                        selectedShortcut.VaultItemId = respCreate.Result.__id;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logger?.LogException("SaveShortcut", e);
                if (e is ApiException || e is TaskCanceledException)
                {
                    throw;
                }
                return false;
            }
            finally
            {
                _logger?.LogExit("SaveShortcut");
            }
        }

        /// <summary>
        /// Makes sure the user has authorized the given cloud destination type. The service answers
        /// 201 when authorization is needed. It answers 200 with IsAuthorized when a record already
        /// exists, and a false there is checked once more through IsRepoAuthorized. If
        /// authorization is still needed, the user is sent to the returned sign-in URL and the
        /// method polls once a second for about 30 seconds. It returns true as soon as
        /// authorization is seen, and false on timeout, on a missing response or when there is no
        /// sign-in URL.
        /// </summary>
        public async Task<bool> ConnectCloudDestination(ILogonService logonService, string selectedRepoDestType)
        {
            try
            {
                _logger?.LogEnter("ConnectCloudDestination");
                if (logonService == null || string.IsNullOrEmpty(logonService.AccessCode))
                {
                    _logger?.LogExit("error Invalid logon credentials");
                    return false;
                }

                var authReq = new AuthorizationRequest
                {
                    ChangeSigninUser = false,
                    DestinationType = selectedRepoDestType,
                    RedirectURI = logonService.AuthService.GetServiceRedirectUrl(),
                    Version = TENZING_VERSION
                };

                SwaggerResponse<AuthorizationResponse> resp = null;
                try
                {
                    resp = await _smartTaskHelper.TenzingSwaggerClient.AuthorizationsAsync("Bearer " + logonService.AccessCode, authReq);
                }
                catch(Exception e)
                {
                    _logger?.LogException("ConnectCloudDestination", e);
                    // Only API and cancellation failures propagate. Any other failure leaves resp
                    // null, and the method then returns false.
                    if (e is ApiException || e is TaskCanceledException) throw;
                }

                if (resp?.Result == null) return false;

                var id = resp.Result.AuthorizationId;
                var isAuthorizationReq = false;

                // Any status other than 200 or 201 leaves isAuthorizationReq false, so the method
                // reports success without further checks.
                if (resp.StatusCode == 201)
                    isAuthorizationReq = true;
                else if (resp.StatusCode == 200)
                {
                    var authorized = resp.Result.IsAuthorized;
                    if (!authorized)
                    {
                        authorized = await IsRepoAuthorized(logonService, _smartTaskHelper.TenzingSwaggerClient, id);
                    }

                    isAuthorizationReq = !authorized;
                }

                if (isAuthorizationReq == false)
                    return true;

                var signInUrl = resp.Result.SigninURL;
                if (!string.IsNullOrEmpty(signInUrl))
                {
                    try
                    {
                        await logonService.AuthService.CustomAuthRedirect(signInUrl);

                        var authorized = false;
                        // The 30-second limit is checked before each poll, and each poll waits a
                        // second plus the request time. As a result, no more than about 30 status
                        // requests are made.
                        var endTime = DateTime.Now.Add(TimeSpan.FromSeconds(30));
                        while (!authorized && DateTime.Compare(DateTime.Now, endTime) < 0)
                        {
                            await Task.Delay(1000);
                            authorized = await IsRepoAuthorized(logonService, _smartTaskHelper.TenzingSwaggerClient, id);
                            _logger?.LogInfo($"{DateTime.Now} authorized = {authorized}");
                        }

                        return authorized;
                    }
                    catch (Exception e)
                    {
                        // Failures during the redirect or polling are logged and become a false
                        // result rather than an exception.
                        _logger?.LogException("", e);
                    }
                }
                return false;
            }
            finally
            {
                _logger?.LogExit("ConnectCloudDestination");
            }
        }

        /// <summary>
        /// Asks the service whether authorization id is granted. Any failure, including a non-200
        /// status, returns false, so a transient error during polling simply leads to another try.
        /// </summary>
        private async Task<bool> IsRepoAuthorized(ILogonService logonService, TenzingSwaggerClient smartTasksSvc, string id)
        {
            try
            {
                _logger?.LogEnter($"smartTasksSvc:{smartTasksSvc}");
                // Sets the helper's shared Tenzing timeout to 30 seconds. Because the timeout is
                // shared, it also affects later calls made through the same helper.
                _smartTaskHelper.TenzingServiceTimeout = TimeSpan.FromSeconds(30);
                var resp = await smartTasksSvc.Authorizations2Async(id, "Bearer " + logonService.AccessCode);
                if (resp.StatusCode == 200 && resp.Result != null)
                {
                    return resp.Result.IsAuthorized;
                }
            }
            catch (Exception e)
            {
                _logger?.LogException("", e);
            }
            return false;
        }

        /// <summary>
        /// Removes the shortcut locally only when the vault answers 200 to the delete. The returned
        /// true means only that no non-rethrown exception occurred. A shortcut with no vault item
        /// id makes no request, is left in the list, and the method still returns true. The logged
        /// result shows whether the removal actually happened.
        /// </summary>
        public async Task<bool> DeleteShortcut(ILogonService logonService, ShortcutViewModel selectedShortcut)
        {
            bool success = false;
            try
            {
                _logger?.LogEnter($"DeleteShortcut {selectedShortcut}");
                if (logonService == null || string.IsNullOrEmpty(logonService.AccessCode))
                {
                    _logger?.LogExit("error Invalid logon credentials");
                    return false;
                }
                if (!string.IsNullOrEmpty(selectedShortcut?.VaultItemId))
                {

                    _smartTaskHelper.VaultSwaggerClient.Client.AddDefaultRequestHeader("Authorization", "Bearer " + logonService.AccessCode);
                    var respDelete = await _smartTaskHelper.VaultSwaggerClient.DeleteVaultDataByIdUsingDELETEAsync(selectedShortcut.VaultItemId);
                    if (respDelete.StatusCode == 200)
                    {
                        success = true;
                    }
                }

                if (success)
                {
                    Shortcuts.Remove(selectedShortcut);
                }
                return true;
            }
            catch (Exception e)
            {
                _logger?.LogException("DeleteShortcut", e);
                if (e is ApiException || e is TaskCanceledException)
                {
                    throw;
                }
                return false;
            }
            finally
            {
                _logger?.LogExit($"DeleteShortcut ret:{success}");
            }
        }
        #endregion
        #region TenzingJob
        public async Task<SmartTaskJobViewModel> CreateSmartTaskJob(ILogonService logonService, ShortcutViewModel selectedShortcut, bool printed)
        {
            _logger?.LogEnter($"st:{selectedShortcut}");
            // ConfigureAwait(false) lets the continuation run off the caller's context. Code after
            // this await should not touch UI-bound state directly.
            return await _smartTaskJobManager.CreateSmartTaskJob(logonService, selectedShortcut, printed).ConfigureAwait(false);
        }

        public async Task<bool> UploadJobPages(ILogonService logonService, SmartTaskJobViewModel job, List<IHPFile> files)
        {
            // Reads files.Count while logging, so files must not be null.
            _logger?.LogEnter($"job:{job} files:{files.Count}");
            return await _smartTaskJobManager.UploadSmartTaskJobPages(logonService, job, files);
        }

        public async Task EndSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job)
        {
            _logger?.LogEnter($"job:{job}");
            await _smartTaskJobManager.EndSmartTaskJob(logonService, job);
            _logger?.LogExit($"ret:{job}");
        }

        public async Task CancelSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job)
        {
            _logger?.LogEnter($"job:{job}");
            await _smartTaskJobManager.CancelSmartTaskJob(logonService, job);
            _logger?.LogExit($"ret:{job}");
        }
        #endregion

        /// <summary>
        /// Builds the service smart task from the editor view model. Returns null for a null view
        /// model or when no print, email or save-to destination results. The file type is set only
        /// when OCR is off, and the OCR block only when OCR is on, so exactly one of the two
        /// describes the output. Faxes are always cleared.
        /// </summary>
        public SmartTask ConstructSmartTaskForSelectedShortcut(SmartTaskViewModel stvm)
        {
            _logger?.LogEnter("ConstructSmartTaskForSelectedShortcut");
            string smartTaskStr = string.Empty;

            var numCopies = 1;
            try
            {
                if (stvm == null)
                    return null;

                var smartTask = new SmartTask
                {
                    Version = TENZING_VERSION,
                    JobName = stvm.SelectedShortcutTitle,
                    JobDescriptionId = stvm.SelectedShortcutUuid,
                    FileName = !string.IsNullOrEmpty(stvm.SelectedShortcutBaseFileName) ? stvm.SelectedShortcutBaseFileName : null,
                    ClientFolderName = "IXVEVO Smart",
                    RelativeFolderName = stvm.SelectedShortcutTitle,
                    SmartTaskConfig = new SmartTaskConfig(),
                    FileType = !stvm.IsOcrEnabled ? ConvertEnum(stvm.SelectedDefaultFileType, SmartTaskFileType.PDF) : (SmartTaskFileType?)null
                };

                smartTask.SmartTaskConfig.Faxes = null;

                if (stvm.SelectedShortcutDestinations.Print.IsSelected && !stvm.SelectedShortcutDestinations.Print.IsSkippedByUser)
                {
                    try
                    {
                        // Copies outside 1 to 99 fall back to 1. For example, "0" or "150" both
                        // become 1. Text that cannot be parsed is logged and keeps the initial
                        // value of 1.
                        numCopies = int.Parse(stvm.SelectedShortcutDestinations.Print.Copies);
                        if (numCopies <= 0 || numCopies > 99)
                        {
                            numCopies = 1;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger?.LogException("ConstructSmartTaskForSelectedShortcut", e);
                    }

                    smartTask.SmartTaskConfig.Prints = new ObservableCollection<PrintConfig>()
                    {
                        new PrintConfig
                        {
                            NumberOfCopies = numCopies,
                            Color = stvm.SelectedShortcutDestinations.Print.Color,
                            PrintDuplex = stvm.SelectedShortcutDestinations.Print.Duplex
                        }
                    };
                }
                else
                {
                    smartTask.SmartTaskConfig.Prints = null;
                }

                smartTask.SmartTaskConfig.Email = !stvm.SelectedShortcutDestinations.Email.IsSelected ? null : new EmailConfig
                {
                    Tos = new ObservableCollection<string>(stvm.SelectedShortcutDestinations.Email.Recipients),
                    Subject = stvm.SelectedShortcutDestinations.Email.Subject,
                    Message = stvm.SelectedShortcutDestinations.Email.Message.Replace("\r", Environment.NewLine),
                };

                smartTask.SmartTaskConfig.Ocr = !stvm.IsOcrEnabled ? null : new OcrConfig
                {
                    SmartName = stvm.IsSmartNameEnabled ? OcrConfigSmartName.PrintOff : OcrConfigSmartName.PrintOn,
                    OcrOutputFileType = ConvertEnum(stvm.SelectedOcrFileType, OcrConfigOcrOutputFileType.PDF),
                    OcrLanguage = ConvertEnum(stvm.SelectedOcrLanguage, OcrConfigOcrLanguage.en_US),
                };

                if (stvm.SelectedShortcutDestinations.SaveTo.IsSelected)
                {
                    // One repository entry is created per selected cloud destination, each using
                    // the shortcut title as its folder.
                    smartTask.SmartTaskConfig.Repositories = new ObservableCollection<RepositoryConfig>(stvm.SelectedShortcutDestinations.SaveTo.SelectedDestinations.Select(t => new RepositoryConfig { Type = t, RelativeFolderName = stvm.SelectedShortcutTitle }));
                }
                else
                {
                    smartTask.SmartTaskConfig.Repositories = null;
                }

                // A task with no print, email or repository destination is discarded, so the
                // caller receives null instead of a task that does nothing.
                if (smartTask.SmartTaskConfig.Prints == null && smartTask.SmartTaskConfig.Email == null && smartTask.SmartTaskConfig.Repositories == null)
                {
                    smartTask = null;
                }
                if (smartTask == null)
                {
                    smartTaskStr = "smartTask null";
                }
                else
                {
                    smartTaskStr = "smartTask " + JsonConvert.SerializeObject(smartTask);
                }
                return smartTask;
            }
            finally
            {
                _logger?.LogExit("ConstructSmartTaskForSelectedShortcut " + smartTaskStr);
            }
        }

        /// <summary>
        /// Reverses the OCR and file-type part of ConstructSmartTaskForSelectedShortcut. OCR counts
        /// as enabled exactly when an OCR config is present. Then either the three OCR fields or
        /// the plain output file type are copied, never both.
        /// </summary>
        private DocumentFileHandling ConstructDocumentFileHandling(SmartTask smartTask)
        {
            _logger?.LogEnter($"smartTask:{smartTask}");
            DocumentFileHandling docFileHandling = null;
            docFileHandling = new DocumentFileHandling
            {
                IsEnabledOcr = smartTask.SmartTaskConfig?.Ocr != null ? true : false,
            };
            if (docFileHandling.IsEnabledOcr)
            {
                docFileHandling.SmartName = smartTask.SmartTaskConfig.Ocr.SmartName;
                docFileHandling.OcrOutputFileType = smartTask.SmartTaskConfig.Ocr.OcrOutputFileType;
                docFileHandling.OcrLanguage = smartTask.SmartTaskConfig.Ocr.OcrLanguage;
            }
            else
            {
                docFileHandling.NonOcrOutputFileType = smartTask.FileType;
            }
            return docFileHandling;
        }

        /// <summary>
        /// Rebuilds destination view model state from a stored smart task. SmartTaskConfig must be
        /// non-null here because it is dereferenced directly. Only the first print config is read.
        /// Missing color or duplex values become their enum defaults.
        /// </summary>
        private DestinationViewModel ConstructSelectedShortcutDestinations(SmartTask smartTask, SmartTasksMainViewModel stmainvm)
        {
            _logger?.LogEnter($"ConstructSelectedShortcutDestinations {smartTask}");

            var destinations = new DestinationViewModel(_resourceInstance, stmainvm);
            destinations.Print.IsSelected = smartTask.SmartTaskConfig.Prints?.FirstOrDefault() != null;
            if (destinations.Print.IsSelected)
            {
                destinations.Print.Copies = smartTask.SmartTaskConfig.Prints.Select(e => e.NumberOfCopies).FirstOrDefault().ToString();
                destinations.Print.Color = smartTask.SmartTaskConfig.Prints.Select(sm => sm.Color).FirstOrDefault().GetValueOrDefault();
                destinations.Print.Duplex = smartTask.SmartTaskConfig.Prints.Select(sm => sm.PrintDuplex).FirstOrDefault().GetValueOrDefault();
            }

            // Email counts as selected only when there is at least one recipient. A config with an
            // empty Tos list is treated as no email.
            destinations.Email.IsSelected = smartTask.SmartTaskConfig.Email?.Tos.Count() > 0;
            if (destinations.Email.IsSelected)
            {
                destinations.Email.Recipients.Clear();
                destinations.Email.Recipients.AddRange(smartTask.SmartTaskConfig.Email.Tos.ToList());
                destinations.Email.Subject = smartTask.SmartTaskConfig.Email.Subject;
                destinations.Email.Message = smartTask.SmartTaskConfig.Email.Message;
            }

            if (smartTask.SmartTaskConfig.Repositories?.Count() > 0)
            {
                // Repository entries with a null Type are skipped. Each remaining type is marked
                // selected in the save-to list.
                foreach (var r in smartTask.SmartTaskConfig.Repositories.Where(r => r.Type != null))
                {
                    destinations.SaveTo.SetCloudSelected(r.Type, true);
                }
            }

            _logger?.LogExit();
            return destinations;
        }
        #region helper methods
        /// <summary>
        /// Builds a map from each enum member's DisplayAttribute name to its value, in declaration
        /// order. Each member is expected to carry that attribute, and non-enum types throw
        /// InvalidOperationException. When localizing, the name is used as a resource key. The raw
        /// name is used instead when there is no resource instance or the lookup returns null.
        /// Because Dictionary.Add is used, two members that end up with the same text throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, Enum> CreateCollection<T>(bool localize = true)
        {
            if (!typeof(T).GetTypeInfo().IsEnum)
            {
                throw new InvalidOperationException(string.Format("{0} is not enum type", typeof(T)));
            }

            var enumCollection = new Dictionary<string, Enum>();
            foreach (Enum enumValue in Enum.GetValues(typeof(T)))
            {
                //get a display name and add to list
                DisplayAttribute descriptionAttribute = GetAttribute<DisplayAttribute>(enumValue);
                if (localize)
                {
                    string placeholder = _resourceInstance?.GetString(descriptionAttribute.Name) ?? descriptionAttribute.Name;
                    enumCollection.Add(placeholder, enumValue);
                }
                else
                {
                    enumCollection.Add(descriptionAttribute.Name, enumValue);
                }
            }
            return enumCollection;
        }

        private T GetAttribute<T>(Enum enumValue) where T : Attribute
        {
            // Finds the declared field whose name matches the enum value's name and reads the
            // attribute from it. This relies on the value being a named member and not a combined
            // or undefined number.
            return enumValue.GetType().GetTypeInfo().GetDeclaredField(enumValue.ToString()).GetCustomAttribute<T>();
        }

        /// <summary>
        /// Chooses the OCR language from the lowercased system language, with the region deciding
        /// between two choices for "zh" and "en". For example, "zh" with "TW" gives ZhHant, and
        /// "zh" with any other region gives ZhHans. "en" with "GB" gives EnBR, and any other region
        /// gives EnUS. An empty or unrecognized language falls back to EnUS.
        /// </summary>
        public OcrLanguages GetDefaultLanguageForOcr()
        {
            _logger?.LogEnter();
            string lang = _sysUtils.SystemInfo.GetCurrentLanguage();
            string region = _sysUtils.SystemInfo.GetCurrentRegion();

            OcrLanguages def = OcrLanguages.EnUS;
            if (!string.IsNullOrEmpty(lang))
            {
                switch (lang.ToLower())
                {
                    case "ar":
                        def = OcrLanguages.Ar;
                        break;
                    case "br":
                        def = OcrLanguages.PtBR;
                        break;
                    case "ca":
                        def = OcrLanguages.Ca;
                        break;
                    case "zh":
                        def = (region?.ToLower() == "tw") ? OcrLanguages.ZhHant : OcrLanguages.ZhHans;
                        break;
                    case "hr":
                        def = OcrLanguages.Hr;
                        break;
                    case "cs":
                        def = OcrLanguages.Cs;
                        break;
                    case "da":
                        def = OcrLanguages.Da;
                        break;
                    case "nl":
                        def = OcrLanguages.Nl;
                        break;
                    case "en":
                        def = (region?.ToLower() == "gb") ? OcrLanguages.EnBR : OcrLanguages.EnUS;
                        break;
                    case "fi":
                        def = OcrLanguages.Fi;
                        break;
                    case "fr":
                        def = OcrLanguages.Fr;
                        break;
                    case "de":
                        def = OcrLanguages.De;
                        break;
                    case "el":
                        def = OcrLanguages.El;
                        break;
                    case "he":
                        def = OcrLanguages.He;
                        break;
                    case "hu":
                        def = OcrLanguages.Hu;
                        break;
                    case "id":
                        def = OcrLanguages.Id;
                        break;
                    case "it":
                        def = OcrLanguages.It;
                        break;
                    case "ja":
                        def = OcrLanguages.Ja;
                        break;
                    case "ko":
                        def = OcrLanguages.Ko;
                        break;
                    // The three codes "no", "nb" and "nn" all map to the same OCR language.
                    case "no":
                    case "nb":
                    case "nn":
                        def = OcrLanguages.Nb;
                        break;
                    case "pl":
                        def = OcrLanguages.Pl;
                        break;
                    case "pt":
                        def = OcrLanguages.Pt;
                        break;
                    case "ro":
                        def = OcrLanguages.Ro;
                        break;
                    case "ru":
                        def = OcrLanguages.Ru;
                        break;
                    case "sk":
                        def = OcrLanguages.Sk;
                        break;
                    case "sl":
                        def = OcrLanguages.Sl;
                        break;
                    case "es":
                        def = OcrLanguages.Es;
                        break;
                    case "sv":
                        def = OcrLanguages.Sv;
                        break;
                    case "tr":
                        def = OcrLanguages.Tr;
                        break;
                    default:
                        def = OcrLanguages.EnUS;
                        break;
                }
            }
            _logger?.LogExit();
            return def;
        }

        /// <summary>
        /// Converts between unrelated enums by member name. For example, a value whose name is
        /// "PDF" becomes T's "PDF" member. A null value, or a name that T does not have, returns
        /// defaultValue. If T is not an enum, Enum.GetValues throws; that is logged and the default
        /// is returned.
        /// </summary>
        public T ConvertEnum<T, U>(U val, T defaultValue)
        {
            _logger?.LogEnter($"U:{val} T:{defaultValue}");
            if (val != null)
            {
                try
                {
                    foreach (var item in Enum.GetValues(typeof(T)))
                    {
                        var enumVal = (T)item;
                        if (item.ToString() == val.ToString())
                        {
                            _logger?.LogExit($"ret:{enumVal} ");
                            return enumVal;
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogException("ConvertEnum", e);
                }
            }
            _logger?.LogExit($"ret:def {defaultValue} ");
            return defaultValue;
        }

        /// <summary>
        /// Overload for converting a service OCR language to the app enum. When the argument types
        /// are exactly these two, C# picks this overload over the generic one. It first matches by
        /// member name. If that fails, it maps the listed raw numeric values to fixed languages.
        /// Any other value returns defaultValue.
        /// </summary>
        public OcrLanguages ConvertEnum(OcrConfigOcrLanguage val, OcrLanguages defaultValue)
        {
            const int ZH_HANS = 4;
            const int ZH_HANS_ALT = 5;
            const int ZH_HANT = 7;
            const int EN_BR = 14;
            _logger?.LogEnter($"OcrConfigOcrLanguage:{val},OcrLanguages:{defaultValue} ");
            try
            {
                foreach (var item in Enum.GetValues(typeof(OcrLanguages)))
                {
                    var enumVal = (OcrLanguages)item;
                    if (item.ToString() == val.ToString())
                    {
                        _logger?.LogExit($"ret:{enumVal} ");
                        return enumVal;
                    }
                }
                // These numbers are compared against the service enum's underlying integer value,
                // not its name. They only apply when no member of OcrLanguages shares the value's
                // name.
                switch ((int)val)
                {
                    case ZH_HANS:
                    case ZH_HANS_ALT:
                        return OcrLanguages.ZhHans;
                    case ZH_HANT:
                        return OcrLanguages.ZhHant;
                    case EN_BR:
                        return OcrLanguages.EnUS;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger?.LogException("ConvertEnum", e);
            }
            _logger?.LogExit($"ret:def {defaultValue} ");
            return defaultValue;
        }
        #endregion
    }
}
