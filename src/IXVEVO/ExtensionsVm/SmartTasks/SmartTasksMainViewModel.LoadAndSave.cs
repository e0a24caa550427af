/*
 * Loads the cloud destinations and service discovery settings that the smart task screens depend
 * on, checks for a stored sign-in, loads and saves smart task shortcuts, and prepares the create
 * and edit form. Network work runs in delegates passed to CheckInternet. Some callers also pass a
 * second delegate that reports failure to their callback. Service errors are sorted by HTTP status
 * code: 401 leads to a credential refresh, a relogin and one repeated call, while other codes log
 * the error, show a retry or unrecoverable modal, or set failure flags. Retry logic that waits for
 * the user is stored in the PostSignInAction, PostErrorRetryAction and PostErrorAbortAction
 * delegates, which run later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Logger;
using IXVEVO.SmartTasks;
using IXVEVO.MosaicService;
using IXVEVO.Jarvis.Storage;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using HPResourceInstance.Abstractions;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public partial class SmartTasksMainViewModel : BindableBase
{
    /// <summary>
    /// Runs only when Repositories exists and is empty. If Repositories is null, `?.Any()` yields
    /// null, `null == false` is false, and the whole method is skipped. Once the collection is
    /// filled, later calls do nothing.
    /// </summary>
    public async Task CreateCloudDestinationsCollection(bool useServiceDiscovery)
    {
        Logger?.LogEnter("Enter CreateCloudDestinationsCollection");


        // Shared by the closures below to count retries. It is reset to 0 after each service
        // lookup, so the Mosaic lookup starts with a fresh count after the Tenzing lookup.
        int reTry = 0;
        if (Repositories?.Any() == false)
        {
            // The helper fills tenzingCapabilities in place because the collection is passed as an
            // argument. mosaicServices is replaced by the helper's return value instead, and it
            // stays null when UseMosaic is false.
            ObservableCollection<SupportedRepositoryCapability> tenzingCapabilities = null;
            ObservableCollection<ServiceFeature> mosaicServices = null;

            tenzingCapabilities = new ObservableCollection<SupportedRepositoryCapability>();
            tenzingCapabilities?.Clear();
            try
            {
                await CheckInternet(async () => // Get available Tenzing destinations
                {
                    try
                    {
                        await _smartTaskHelper.GetTenzingCapabilitiesFromDiscoveryService(_logonService, tenzingCapabilities);

                    }
                    catch (IXVEVO.SmartTasks.ApiException stEx)
                    {
                        // Each retry call inside this switch sits outside the inner try, so a
                        // second failure of the retried call is not handled by these cases.
                        switch (stEx.StatusCode)
                        {
                            case 401:
                                Logger?.LogError("GetTenzingCapabilitiesFromDiscoveryService got 401 error");
                                // The && chain short-circuits from left to right.
                                // TryRefreshCredential runs only when a logon service exists, and
                                // the reTry check comes after the refresh attempt.
                                if (_logonService != null &&
                                    await _logonService.TryRefreshCredential() &&
                                    reTry < 3
                                    )
                                {
                                    // The shortcut, create/edit and empty views are hidden before
                                    // ReloginUser runs, and the lookup is then repeated with the
                                    // same collection.
                                    ShowMyShortcutsView = false;
                                    ShowCreateEditView = false;
                                    ShowEmptyShortcuts = false;
                                    await ReloginUser();
                                    reTry++;
                                    await _smartTaskHelper.GetTenzingCapabilitiesFromDiscoveryService(_logonService, tenzingCapabilities);
                                }
                                break;
                            // A 503 is retried once without any credential refresh.
                            case 503:
                                Logger?.LogError("GetTenzingCapabilitiesFromDiscoveryService got 503 error");
                                if (reTry < 3)
                                {
                                    reTry++;
                                    await _smartTaskHelper.GetTenzingCapabilitiesFromDiscoveryService(_logonService, tenzingCapabilities);
                                }
                                break;
                            default:
                                reTry = 0;
                                Logger?.LogError("GetTenzingCapabilitiesFromDiscoveryService: Failed");
                                break;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        reTry = 0;
                        Logger?.LogError("GetTenzingCapabilitiesFromDiscoveryService task canceled error");
                    }
                    catch (Exception)
                    {
                        reTry = 0;
                        Logger?.LogError("GetTenzingCapabilitiesFromDiscoveryService generic error");
                    }
                    reTry = 0;
                    // Get available Mosaic destinations
                    if (UseMosaic)
                    {
                        mosaicServices = new ObservableCollection<ServiceFeature>();
                        mosaicServices?.Clear();
                        try
                        {
                            // If this call throws, mosaicServices keeps the empty collection
                            // created just above rather than null.
                            mosaicServices = await _smartTaskHelper.GetServiceFeaturesFromMosaicService();
                        }
                        catch (IXVEVO.MosaicService.ApiException cleanupEx)
                        {
                            // Only a 401 leads to a credential refresh and a repeated call. Every
                            // other Mosaic status code is logged as a generic error.
                            if (cleanupEx.StatusCode == 401)
                            {
                                Logger?.LogError("GetServiceFeaturesFromMosaicService got 401 error");
                                if (_logonService != null &&
                                    await _logonService.TryRefreshCredential() &&
                                    reTry < 3
                                    )
                                {
                                    ShowMyShortcutsView = false;
                                    ShowCreateEditView = false;
                                    ShowEmptyShortcuts = false;
                                    await ReloginUser();
                                    reTry++;
                                    mosaicServices = await _smartTaskHelper.GetServiceFeaturesFromMosaicService();
                                }
                            }
                            else
                            {
                                reTry = 0;
                                Logger?.LogError("GetServiceFeaturesFromMosaicService generic error");
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            Logger?.LogError("GetServiceFeaturesFromMosaicService task cancelled");
                        }
                        catch (Exception)
                        {
                            Logger?.LogError("GetServiceFeaturesFromMosaicService Failed");
                        }
                    }
                }, null);
            }
            catch (Exception e)
            {
                reTry = 0;
                Logger?.LogException("Unable to get cloud destinations from tenzing and mosaic", e);
            }
            reTry = 0;
            // Create Repositories collection.
            Repositories = await SmartTaskVm.CreateRepositoryCollection(
                mosaicServices, tenzingCapabilities,
                _fileSystem, _smartTaskHelper);

            // An empty result is only logged. Because the collection is still empty, the next call
            // to this method will try the lookups again.
            if (Repositories?.Any() == false)
            {
                Logger?.LogError("CreateCloudDestinationsCollection(): Cloud destination list is empty");
            }
            Logger?.LogExit("Exit CreateCloudDestinationsCollection");
        }
    }

    /// <summary>
    /// Sets the service discovery configuration and records the outcome in
    /// _useCachedServiceDiscovery, which is the value InitFromServiceDiscovery returns. Any failure
    /// sets IsServiceDiscoveryFailed. For every status except a 401 that is resolved by a relogin,
    /// it also shows the unrecoverable error modal.
    /// </summary>
    public async Task InitializeServiceDiscovery()
    {
        Logger?.LogEnter("Enter InitializeServiceDiscovery");
        try
        {
            _isServiceDiscoveryFailed = false;

            await CheckInternet(async () =>
            {
                IsBusy = true;
                // The argument is the negation of the current flag, and the bool that comes back
                // becomes the new flag. A true result is logged as successful initialization.
                _useCachedServiceDiscovery = await CommonConventionsPerServer.InitFromServiceDiscovery(!_useCachedServiceDiscovery);

                if (_useCachedServiceDiscovery)
                {
                    Logger?.LogInfo(LogLevel.Info, "InitializeServiceDiscovery(): Service discovery initialized");
                }
                IsBusy = false;
                // UseCachedServiceDiscovery is raised by hand because the backing field was
                // assigned directly.
                RaisePropertyChanged(() => UseCachedServiceDiscovery);
            }, null);
        }
        catch (IXVEVO.ServiceDiscovery.ApiException stEx)
        {
            switch (stEx.StatusCode)
            {
                case 401:
                    // On a 401 the credential is refreshed, the user is logged in again and
                    // discovery is tried once more. Whether or not that works, the failure flag is
                    // set if the flag is still false afterwards.
                    if (_logonService != null &&
                        await _logonService.TryRefreshCredential())
                    {
                        ShowMyShortcutsView = false;
                        ShowCreateEditView = false;
                        ShowEmptyShortcuts = false;
                        await ReloginUser();
                        //Attempting service discovery again
                        _useCachedServiceDiscovery = await CommonConventionsPerServer.InitFromServiceDiscovery(!_useCachedServiceDiscovery);
                        RaisePropertyChanged(() => UseCachedServiceDiscovery);
                    }
                    if (!_useCachedServiceDiscovery)
                    {
                        IsServiceDiscoveryFailed = true;
                    }
                    break;
                // 403, 503 and any other status all set the same generic error title and text with
                // the unrecoverable modal. Only the default case also logs the error.
                case 403:
                    ErrorTitleText = GetLocalizedString("Error_Title");
                    ErrorBodyText = GetLocalizedString("ErrorGenericNoRetryMsg");
                    ShowErrorUnrecoverableModal = true;
                    IsServiceDiscoveryFailed = true;
                    break;
                case 503:
                    ErrorTitleText = GetLocalizedString("Error_Title");
                    ErrorBodyText = GetLocalizedString("ErrorGenericNoRetryMsg");
                    ShowErrorUnrecoverableModal = true;
                    IsServiceDiscoveryFailed = true;
                    break;
                default:
                    Logger?.LogError("InitializeServiceDiscovery: Failed");
                    ErrorTitleText = GetLocalizedString("Error_Title");
                    ErrorBodyText = GetLocalizedString("ErrorGenericNoRetryMsg");
                    ShowErrorUnrecoverableModal = true;
                    IsServiceDiscoveryFailed = true;
                    break;
            }
        }
        catch (TaskCanceledException)
        {
            IsServiceDiscoveryFailed = true;
            Logger?.LogError("InitializeServiceDiscovery Failed");
            ErrorTitleText = GetLocalizedString("Error_Title");
            ErrorBodyText = GetLocalizedString("ErrorGenericNoRetryMsg");
            ShowErrorUnrecoverableModal = true;
        }
        catch (Exception e)
        {
            IsServiceDiscoveryFailed = true;
            Logger?.LogException("InitializeServiceDiscovery Failed", e);
            ErrorTitleText = GetLocalizedString("Error_Title");
            ErrorBodyText = GetLocalizedString("ErrorGenericNoRetryMsg");
            ShowErrorUnrecoverableModal = true;
        }
        finally
        {
            // Clears IsBusy even when the delegate threw before its own `IsBusy = false`.
            IsBusy = false;
            Logger?.LogExit("Exit InitializeServiceDiscovery");
        }

    }

    /// <summary>
    /// Returns false without any network call when no logon service is set. Otherwise it returns
    /// the result of RefreshToken called with false, false and null.
    /// </summary>
    public async Task<bool> FirstTimeCheckUserSignedIn()
    {
        Logger?.LogEnter("Enter FirstTimeCheckUserSignedIn");
        //Try to refresh credential from local storage
        var refreshCredential = false;
        if (_logonService != null)
        {
            refreshCredential = await _logonService.RefreshToken(false, false, null);
        }
        Logger?.LogExit("Exit FirstTimeCheckUserSignedIn");
        return refreshCredential;
    }

    public async Task SaveSmartTaskHandler()
    {
        Logger?.LogEnter("Enter SaveSmartTaskHandler");
        var title = SmartTaskVm.SelectedShortcutTitle;
        // Only trailing whitespace is removed. For example, "  Scan  " becomes "  Scan", and a
        // title of only spaces becomes empty, which shows the empty-title modal below instead of
        // saving.
        SmartTaskVm.SelectedShortcutTitle = title?.TrimEnd();
        if (!string.IsNullOrEmpty(SmartTaskVm.SelectedShortcutTitle))
        {
            // The callback gets the save result. After the success modal or the error log, it
            // reports tracking data whether the save succeeded or not.
            await ValidateAndSaveSmartTask(result =>
            {
                if (result)
                {
                    ShowSaveSuccessModalDialog();
                }
                else
                {
                    Logger?.LogError("Failed to create or save Smart Task");
                }

                try
                {
                    if (TrackerSingleton.Instance != null)
                    {
                        // A shortcut that has no CreatedAt value is treated as newly created, so
                        // tracking is sent only on create and not on edit.
                        if (!SelectedShortcut.CreatedAt.HasValue)
                        {
                            bool ocrEnabled = SelectedShortcut.DocumentHandling.IsEnabledOcr;
                            OcrConfigSmartName? autofilenameEnabled = SelectedShortcut.DocumentHandling.SmartName;
                            OcrConfigOcrLanguage ocrLanguage = SelectedShortcut.DocumentHandling.OcrLanguage;
                            OcrConfigOcrOutputFileType ocrOutputFiletType = SelectedShortcut.DocumentHandling.OcrOutputFileType;

                            // Stays "unknown" unless Save To is selected. In that case it holds
                            // the selected destination display names joined by ", ", for example
                            // "a, b".
                            var saveToDestinationType = "unknown";
                            if (SelectedShortcut.Destinations.SaveTo.IsSelected)
                            {
                                saveToDestinationType = string.Join<string>(", ", SelectedShortcut.Destinations.SaveTo.SelectedDestinationsForDisplay);
                            }

                            Dictionary<string, string> properties = new Dictionary<string, string>()
                            {
                                { "smarttasks_uuid", SelectedShortcut.Uuid },
                                { "print_selected", SelectedShortcut.Destinations.Print.IsSelected.ToString().ToLower() },
                                { "email_selected", SelectedShortcut.Destinations.Email.IsSelected.ToString().ToLower() },
                                { "saveto_selected", SelectedShortcut.Destinations.SaveTo.IsSelected.ToString().ToLower() },
                                { "saveto_destination_type", saveToDestinationType.ToLower() },
                                { "ocr_enabled", ocrEnabled.ToString().ToLower() },
                                { "autofilename_enabled", autofilenameEnabled.ToString().ToLower() },
                                { "ocr_language", ocrLanguage.ToString() },
                                { "ocr_output_file_type", ocrOutputFiletType.ToString() },
                                { "result", result ? GenericTaskResult.success.ToString() : GenericTaskResult.error.ToString() }
                            };

                            // The returned task is not awaited, so the callback goes on without
                            // waiting for the report. The catch below covers exceptions thrown
                            // before the call returns.
                            TrackerSingleton.Instance.PdsmqApi.ReportGeneratedAsync(
                                    "cscr", //subflow - Create SmartTask
                                    "gotham", //flow
                                    "smarttasks_create", //category
                                    "1.0", //version
                                    properties);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A tracking failure is only logged and does not change what the user sees
                    // after the save.
                    Logger?.LogException("SmartTask creation tracking", e);
                }
            });
        }
        else
        {
            Logger?.LogInfo(LogLevel.Info, "Empty smarttask title");
            ShowEmptySmartTaskTitleModal = true;
        }
        Logger?.LogExit("Exit SaveSmartTaskHandler");
    }

    /// <summary>
    /// Resets the form for a new shortcut. It builds a fresh ShortcutViewModel, reinitializes the
    /// destinations and clears the title, recipients, and print and email choices. Each selection
    /// flag is followed by its Update*Properties call so the dependent destination properties match
    /// the cleared flag.
    /// </summary>
    public void InitializeShortcutForNew()
    {
        Logger?.LogEnter("Enter InitializeShortcutForNew");
        EditCreateCancelled = false;

        SelectedShortcut = new ShortcutViewModel(this, null);
		SmartTaskVm.InitializeDestinations();

        SmartTaskVm.SelectedDestinationListItem = null;
        SmartTaskVm.SelectedShortcutTitle = "";
        ShowCreateSmartTask();
        SmartTaskVm.IsPrintSelected = false;
        SmartTaskVm.UpdatePrintDestinationProperties();
        SmartTaskRecipients = string.Empty;
        SmartTaskVm.IsEmailSelected = false;
        SmartTaskVm.UpdateEmailDestinationProperties();
        SmartTaskVm.UpdateSaveToDestinationProperties();
        // Sets the create title in the title bar. If _resourceInstance is null, a null title
        // string is passed.
        ShellTitleBar?.SetTitleBarElements(_resourceInstance?.GetString("CreateSmartTaskTitle"), PageId.SmartTasks,
                                false, false, null, false, false, false, false);
        Logger?.LogExit("Exit InitializeShortcutForNew");
    }

    /// <summary>
    /// Copies the current _selectedShortcut into the form only when one is selected. It then shows
    /// "&lt;localized edit label&gt;: &lt;title&gt;" in the title bar and reports an edit-button
    /// click.
    /// </summary>
    public void InitializeShortcutForEdit()
    {
        Logger?.LogEnter("Enter InitializeShortcutForEdit");
        EditCreateCancelled = false;
        ShowEditSmartTask();

        if (_selectedShortcut != null)
        {
            SmartTaskVm.UpdateFromShortcut(_selectedShortcut);
        }
        ShellTitleBar?.SetTitleBarElements($"{_resourceInstance?.GetString("SmartTaskEditBtn/Content")}: {SelectedShortcut?.Title}", PageId.SmartTasks,
                                           false, false, null, false, false, false, false);
        TrackerSingleton.Instance?.PdsmqApi.ButtonClickedAsync(TrackerSingleton.Instance.AppFlow, null, ThisPageId.ToString(), null, "SmartTaskEditBtn");
        Logger?.LogExit("Exit InitializeShortcutForEdit");
    }

    /// <summary>
    /// Does nothing when the user is not signed in, and in that case postLoadAction is never
    /// invoked. When offline, the second delegate reports false.
    /// </summary>
    public async Task RefreshShortcutsAsync(Action<bool> postLoadAction)
    {
        Logger?.LogEnter("Enter RefreshShortcutsAsync");
        if (IsSignedIn)
        {
            await CheckInternet(async () =>
            {
                // DoConnect is cleared before the shortcuts are loaded.
                SmartTaskVm.DoConnect = false;
                await InternalLoadSmartTasksAsync(postLoadAction, 0);
            }, () =>
            {
                postLoadAction?.Invoke(false);
            });
        }
        Logger?.LogExit("Exit RefreshShortcutsAsync");
    }

    /// <summary>
    /// Loads shortcuts through _shortcutsManager. retryCount grows with each retry and lengthens
    /// the vault timeout. The wrapper below makes every completion clear IsInitializing and IsBusy.
    /// </summary>
    private async Task InternalLoadSmartTasksAsync(Action<bool> action, int retryCount = 0)
    {
        Logger?.LogEnter("Enter InternalLoadSmartTasksAsync");

        Action<bool> postLoadAction = (r) =>
        {
            action?.Invoke(r);
            IsInitializing = false;
            IsBusy = false;
        };

        try
        {
            IsBusy = true;
            IsErrorDuringShortcutRefresh = false;
            // The timeout scales with the attempt number. If VaultDefaultTimeout were 30, attempts
            // 0, 1 and 2 would use 30, 60 and 90 seconds.
            _smartTaskHelper.VaultServiceTimeout = TimeSpan.FromSeconds((retryCount + 1) * VaultDefaultTimeout);

            bool result = await _shortcutsManager.LoadShortcuts(_logonService, this, _saveSortOrder);
            if (result)
            {
                RaisePropertyChanged(() => Shortcuts);
            }

            // A completed load clears the remaining error retries. A false result still runs
            // postLoadAction, but it does not raise the Shortcuts change.
            _errorRetriesLeft = 0;
            postLoadAction(result);
        }
        catch (IXVEVO.SmartTasks.ApiException stEx)
        {
            // Set for every ApiException status. On error paths postLoadAction does not run
            // directly, only through these deferred actions, so IsBusy stays set until one of them
            // runs.
            PostErrorAbortAction = () =>
            {
                Logger?.LogException("ApiException PostErrorAbortAction null", stEx);
                postLoadAction(false);
            };

            switch (stEx.StatusCode)
            {
                case 401:
                case 403:
                    // On the first attempt, a successful credential refresh retries at once. Later
                    // attempts, or a failed refresh, go to the sign-in modal. PostSignInAction
                    // then hides the views, logs in again and retries with a higher retryCount.
                    if (retryCount < 1 &&
                        _logonService != null &&
                        await _logonService.TryRefreshCredential())
                    {
                        // The wrapped postLoadAction is passed on, so the nested call wraps it
                        // again. The caller's action still runs once per completion.
                        await InternalLoadSmartTasksAsync(postLoadAction, retryCount + 1);
                        break;
                    }

                    PostSignInAction = async () =>
                    {
                        ShowMyShortcutsView = false;
                        ShowCreateEditView = false;
                        ShowEmptyShortcuts = false;
                        await ReloginUser();
                        await InternalLoadSmartTasksAsync(postLoadAction, retryCount + 1);
                    };
                    ShowSignInModal = true;
                    break;

                case 500:
                    // Each retry chosen by the user decrements _errorRetriesLeft and reloads with
                    // a longer timeout. The limit of 3 is passed to ShowErrorRetries along with
                    // the with-retry and no-retry messages.
                    PostErrorRetryAction = async () =>
                    {
                        _errorRetriesLeft--;
                        Logger?.LogException($"ApiException PostErrorRetryAction retry:{_errorRetriesLeft} stCode:{stEx.StatusCode}", stEx);
                        await InternalLoadSmartTasksAsync(postLoadAction, retryCount + 1);
                    };
                    ShowErrorRetries(3,
                        GetLocalizedString("Error_Title"),
                        GetLocalizedString("ErrorLoadSmartTasksWithRetryMsg"),
                        GetLocalizedString("ErrorLoadSmartTasksNoRetryMsg"));
                    IsErrorDuringShortcutRefresh = true;
                    break;

                default:
                    // Any other status offers no retry: the counter is cleared and the
                    // unrecoverable modal is shown.
                    _errorRetriesLeft = 0;
                    ErrorTitleText = GetLocalizedString("Error_Title");
                    ErrorBodyText = GetLocalizedString("ErrorLoadSmartTasksNoRetryMsg");
                    ShowErrorUnrecoverableModal = true;
                    IsErrorDuringShortcutRefresh = true;
                    break;
            }
        }
        catch (TaskCanceledException)
        {
            // A cancelled request, such as a timeout, is handled like a 500. It offers up to 3
            // retries, each with a longer vault timeout. Other exception types are not caught in
            // this method.
            PostErrorAbortAction = () =>
            {
                Logger?.LogInfo(LogLevel.Info, $"canceledExc PostErrorAbortAction null");
                postLoadAction(false);
            };

            PostErrorRetryAction = async () =>
            {
                _errorRetriesLeft--;
                Logger?.LogInfo(LogLevel.Info, $"PostErrorRetryAction retry:{_errorRetriesLeft}");
                await InternalLoadSmartTasksAsync(postLoadAction, retryCount + 1);
            };
            ShowErrorRetries(3,
                GetLocalizedString("Error_Title"),
                GetLocalizedString("ErrorLoadSmartTasksWithRetryMsg"),
                GetLocalizedString("ErrorLoadSmartTasksNoRetryMsg"));
            IsErrorDuringShortcutRefresh = true;
        }
        Logger?.LogExit("Exit InternalLoadSmartTasksAsync");
    }

    /// <summary>
    /// Needs a signed-in user and a non-null title. An empty title still passes this check, because
    /// SaveSmartTaskHandler checks for that earlier. When either condition fails, postSaveAction is
    /// never called.
    /// </summary>
    private async Task SaveSmartTaskAsync(Action<bool> postSaveAction)
    {
        Logger?.LogEnter("Enter SaveSmartTaskAsync");
        if (IsSignedIn && SmartTaskVm.SelectedShortcutTitle != null)
        {
            await CheckInternet(async () =>
            {
                // The form values are first written back into _selectedShortcut, and the SmartTask
                // to send is then built from the form.
                SmartTaskVm.UpdateToShortcut(_selectedShortcut);
                SmartTask updateSmartTask = _shortcutsManager.ConstructSmartTaskForSelectedShortcut(SmartTaskVm);
                // If no SmartTask could be built, nothing is saved and postSaveAction is not
                // invoked.
                if (null != updateSmartTask)
                {
                    await InternalSaveSmartTaskAsync(updateSmartTask, postSaveAction, 0);
                }
            }, () =>
            {
                // Offline: reports a failed save at once, without trying to contact the service.
                postSaveAction.Invoke(false);
            });
        }
        Logger?.LogExit("Exit SaveSmartTaskAsync");
    }
}
}
