/*
 * Implements the smart-task screen's user actions: signing in from the welcome screen, deleting
 * and saving shortcuts, running the selected shortcut's destinations, and switching between the
 * list, create/edit and destination panes. Delete and save share one pattern: a private method
 * sets IsBusy, scales the vault timeout by its retry count, and calls the shortcuts manager. On an
 * ApiException or a cancellation it either retries itself with a higher count or arms
 * PostSignInAction, PostErrorRetryAction and PostErrorAbortAction for the modal the user answers.
 * Running a shortcut resets the job status flags, saves or emails to each selected non-print
 * destination, sets error texts and modal flags from each destination's Error, and reports one
 * summary tracking event.
 */
using System;

using System.Collections.Generic;


using System.Linq;

using System.Threading.Tasks;

using IXVEVO.Jarvis.Logger;

using IXVEVO.Jarvis.DeviceSvcs;

using IXVEVO.Jarvis.Storage;

using IXVEVO.ExtensionViewModels.CommonUi;

using IXVEVO.ExtensionsVm.SmartTasks.Utils;

using IXVEVO.SmartTasks;



namespace IXVEVO.ExtensionsVm.SmartTasks

{
	public partial class SmartTasksMainViewModel : BindableBase

	{

        #region Public Methods

        /// <summary>
        /// Deletes the currently selected shortcut (_selectedShortcut). When the user isn't signed
        /// in, nothing runs and postDeleteAction is never invoked, so callers must not wait on it
        /// in that case.
        /// </summary>
        public async Task DeleteShortcutAsync(Action<bool> postDeleteAction)

        {

            Logger?.LogEnter("Enter DeleteShortcutAsync");



            if (IsSignedIn)

            {

                // CheckInternet gets the real delete as its first callback and, as its second, a
                // callback that reports false to the caller without touching the server.
                await CheckInternet(

                    async () => await InternalDeleteShortcutAsync(postDeleteAction),

                    () => postDeleteAction?.Invoke(false)

                );

            }



            Logger?.LogExit("Exit DeleteShortcutAsync");

        }



        /// <summary>
        /// Builds a one-line print summary such as "&lt;Print label&gt;: &lt;copies text&gt;,
        /// &lt;color name&gt;, &lt;duplex name&gt;", using localized labels and reverse lookups in
        /// the manager's dictionaries.
        /// </summary>
        public string BuildShortcutPrintString(ShortcutViewModel item)

        {

            Logger?.LogEnter();

            string retValue = "";

            // Assignment rather than append, so the empty initial value never shows up in the
            // result.
            retValue = GetLocalizedString("DestinationList_Print") + ": ";

            if (!string.IsNullOrEmpty(item.Destinations.Print.Copies))

            {

                // Picks the singular or plural format by exact string match: Copies "1" uses
                // PrintCopy, while "3" or "01" use PrintCopies, and each format receives the raw
                // Copies string.
                var copies = (item.Destinations.Print.Copies == "1")

                    ? string.Format(GetLocalizedString("PrintCopy"), item.Destinations.Print.Copies)

                    : string.Format(GetLocalizedString("PrintCopies"), item.Destinations.Print.Copies);

                retValue += copies;

            }



            if (!string.IsNullOrEmpty(item.Destinations.Print.Color.ToString()))

            {

                // Reverse lookup: finds the dictionary entry whose value has the same integer as
                // the print Color and appends its key. If no entry matches, FirstOrDefault yields
                // a default pair and its default key is appended after the comma.
                retValue += ", " + _shortcutsManager.ColorCollectionDict.FirstOrDefault(

                    t => (int)t.Value == (int)item.Destinations.Print.Color).Key;

            }



            if (!string.IsNullOrEmpty(item.Destinations.Print.Duplex.ToString()))

            {

                // Same reverse lookup as for color, here mapping the Duplex setting to its display
                // key.
                retValue += ", " + _shortcutsManager.DuplexCollectionDict.FirstOrDefault(

                    t => (int)t.Value == (int)item.Destinations.Print.Duplex).Key;

            }



            Logger?.LogExit();



            return retValue;

        }



        /// <summary>
        /// Sorts in the manager, which also receives _saveSortOrder, then raises a change
        /// notification for Shortcuts so bound views read the reordered list again.
        /// </summary>
        public void SortSmartTasks(SortOption sortOption, SortOrder sortOrder)

        {

            _shortcutsManager.SortShortcuts(sortOption, sortOrder, _saveSortOrder);



            RaisePropertyChanged(() => Shortcuts);

        }



        /// <summary>
        /// Handles the welcome screen's proceed button. getStarted is stored in _getStarted for
        /// later use, and NetworkErrorDuringSignIn is set before the connectivity check runs.
        /// </summary>
        public async Task WelcomeProceed(bool getStarted)

        {

            Logger?.LogEnter("Enter WelcomeProceed");

            _getStarted = getStarted;

            NetworkErrorDuringSignIn = true;

            await CheckInternet(async () =>

            {

                // The sign-in result is read back through IsSignedIn and _logonService rather than
                // through a return value.
                await SignInUser();

                if (IsSignedIn)

                {

                    // Records the welcome page as visited only after a successful sign-in, then
                    // loads the smart-task data through Initialize.
                    await _appSettings.SetPageVisited("SmartTasksWelcomeScreenViewed");

                    await Initialize();

                }

                else

                {

                    // A user-cancelled login sets LoginCancelled and navigates back instead of
                    // showing an error.
                    if (_logonService.LoginCancelled)

                    {

                        LoginCancelled = true;

                        _shellTitleBar?.GoBack();

                    }

                    else

                    {

                        // A failed time check raises its own flag, but the general sign-in error
                        // modal is still shown alongside it.
                        if (_logonService.TimeCheckError)

                            ShowTimeCheckError = true;

                        ShowSignInErrorModal = true;

                    }

                }



            });

            Logger?.LogExit("Exit WelcomeProceed");

        }



        /// <summary>
        /// Marks the welcome screen as seen and hides its modal. The modal is only hidden after the
        /// setting write finishes.
        /// </summary>
        public async void SetSmartTasksWelcomeScreenViewed()

        {

            await _appSettings.SetPageVisited("SmartTasksWelcomeScreenViewed");

            ShowWelcomeModal = false;

        }



        /// <summary>
        /// Selects a shortcut by exact, case-sensitive title. With duplicate titles the first in
        /// Shortcuts wins, and an unknown title leaves SelectedShortcut unchanged and returns
        /// false.
        /// </summary>
        public bool SetSelectedShortcut(string title)

        {

            ShortcutViewModel findShortcut = Shortcuts.FirstOrDefault(s => s.Title == title);



            if (findShortcut == null)

            {

                return false;

            }



            SelectedShortcut = findShortcut;

            return true;

        }



        /// <summary>
        /// Runs SelectedShortcut and drives the status UI. printTask and files pass through to
        /// ExecuteShortcutAsync, fileName overrides the output base name, and postExecuteAction
        /// receives the overall result.
        /// </summary>
        public async Task ExecuteSelectedShortcutAsync(Func<Action<bool>, Task> printTask, List<IHPFile> files, string fileName = null,Action<bool> postExecuteAction=null)

        { 

            Logger?.LogEnter("Enter ExecuteSelectedShortcutAsync");



            // Resets the status flags so leftovers from a previous run don't show while this one
            // is in progress.
            JobDone = false;

            JobError = false;

            JobInProgress = true;

            ShowStatus = true;



            if (!string.IsNullOrEmpty(fileName))

            {

                // An empty or null fileName leaves the shortcut's existing BaseFileName in place.
                SelectedShortcut.BaseFileName = fileName; 

            }

            // The callback runs once per call of ExecuteShortcutAsync, including the case where
            // SelectedShortcut is null, which reports false.
            await ExecuteShortcutAsync(SelectedShortcut, printTask, files, (result, showNotifications) =>

            {

                JobInProgress = false;

                ShowNotifications = showNotifications;

                // The caller's callback runs before JobDone or JobError is set, so at that point
                // it sees both still false.
                postExecuteAction?.Invoke(result);

                if (result)

                {

                    JobDone = true;

                    if (IsExecutedFromSmartTaskPage) 

                    {

                        // Clears the flag that CheckErrorsExecuteSelectedSmartTask sets before
                        // navigating to scan, but only after a successful run.
                        IsExecutedFromSmartTaskPage = false;

                    }

                }

                else

                {

                    JobError = true;

                }

                //SmartTask TrackData

                try

                {
                    // Derives the tracked print outcome: unknown when print isn't selected,
                    // error_Canceled when no printTask was given, error_Skipped when the user
                    // skipped print, otherwise success.
                    var printResult = AppTracking.Abstractions.GenericTaskResult.unknown;
                    if (SelectedShortcut.Destinations.Print.IsSelected)
                    {
                        if (printTask == null)
                        {
                            printResult = AppTracking.Abstractions.GenericTaskResult.error_Canceled;
                        }
                        else if (SelectedShortcut.Destinations.Print.IsSkippedByUser)
                        {
                            printResult = AppTracking.Abstractions.GenericTaskResult.error_Skipped;
                        }
                        else
                        {
                            printResult = AppTracking.Abstractions.GenericTaskResult.success;
                        }
                    }

                    // Stays "unknown" unless SaveTo is selected. Otherwise it becomes the
                    // comma-joined display names, for example "A, B", which are lowercased below.
                    string destinationType = "unknown";
                    if (SelectedShortcut.Destinations.SaveTo.IsSelected)
                    {
                        destinationType = string.Join(", ", SelectedShortcut.Destinations.SaveTo.SelectedDestinationsForDisplay);
                    }

                    // Tracking is only reported when the tracker singleton exists. The whole block
                    // sits in a try so a tracking failure is logged and never changes the job
                    // result.
                    if (AppTracking.Abstractions.TrackerSingleton.Instance != null)
                    {
                        // Booleans are sent as lowercase "true"/"false", and the page count is the
                        // number of files passed in.
                        var datapoints = new Dictionary<string, string>
                        {
                            { "smartasks_uuid", SelectedShortcut.Uuid },
                            { "print_selected", SelectedShortcut.Destinations.Print.IsSelected.ToString().ToLower()},
                            { "print_result", printResult.ToString() },
                            { "email_selected", SelectedShortcut.Destinations.Email.IsSelected.ToString().ToLower() },
                            { "saveto_selected", SelectedShortcut.Destinations.SaveTo.IsSelected.ToString().ToLower() },
                            { "saveto_destination_type", destinationType.ToLower()}, 
                            { "smarttasks_page_count", files.Count.ToString() }, 
                            { "result", result ? AppTracking.Abstractions.GenericTaskResult.success.ToString() :
                                                AppTracking.Abstractions.GenericTaskResult.error.ToString()}
                        };

                        AppTracking.Abstractions.TrackerSingleton.Instance.PdsmqApi.ReportGeneratedAsync(
                            "cscr",
                            "gotham",
                            "smarttasks_summary",
                            "1.0",
                            datapoints,
                            null
                        );
                    }
                }
                catch (Exception e)
                {
                    Logger?.LogException("SmartTask tracking", e);
                

                }

            });

            Logger?.LogExit("Exit ExecuteSelectedShortcutAsync");

        }



        /// <summary>
        /// Saves or emails files to each selected destination of sc and reports (result,
        /// showNotifications) through postExecuteAction. Print is left to the caller's printTask.
        /// </summary>
        public async Task ExecuteShortcutAsync(ShortcutViewModel sc, 

                    Func<Action<bool>, Task>printTask, List<IHPFile> files, 

                    Action<bool, bool> postExecuteAction)

        {

            // result ends up holding the outcome of the last non-print destination processed. It
            // stays false when no such destination is selected.
            bool result = false;

            bool showNotifications = false;

            bool isDestinationError = false;



            // With no shortcut, the callback reports failure with notifications on, and no
            // destination is touched.
            if (sc == null)

            {

                postExecuteAction?.Invoke(result, true);

                return;

            }



            foreach (ShortcutDestinations dest in sc.Destinations)

            {

                // Unselected destinations and the print destination are skipped by this loop.
                if (!dest.IsSelected ||

                    dest.Destination == DestinationListItemId.Print)

                {

                    continue;

                }



                // DoSendEmail decides whether the destination emails the files or saves them to
                // the repository.
                if (dest.DoSendEmail)

                {

                    result = await dest.SendEmailToDestinationAsync(files);

                }

                else

                {

                    result = await dest.SaveToDestinationAsync(files);

                }



                //ManagerTrackData

                if (dest.CloudDestList != null)

                    IXVEVO.SmartTasksEntryPoint.TrackCloudEvent(

                        AppTracking.Abstractions.EventTracking.SmartTasks_ManagerTrackData, dest.CloudDestList.ToLower(),

                        result 

                        ? AppTracking.Abstractions.GenericTaskResult.success 

                        : AppTracking.Abstractions.GenericTaskResult.error

                    );





                // Failures are split in two: validation errors send the user back to fix the
                // save-to path, while any other error becomes a job error with notifications.
                if (!result)

                {

                    if (dest.Error == SmartTaskConstants.ErrorStatusId.DestinationValidationError ||

                        dest.Error == SmartTaskConstants.ErrorStatusId.ParentFolderValidationError)

                    {

                        isDestinationError = true;



                        // Marks the matching repository, found by Name against dest.Destination,
                        // as a failed connection so the save-to pane shows it. The lookup uses
                        // SelectedShortcut, not sc.
                        SelectedShortcut.Destinations.SaveTo.Repositories.First(t => t.Name == dest.Destination).

                                         ConnectionState = SmartTaskConstants.RepositoryConnectionState.ConnectedFailure;



                        // Reopens the save-to pane with this shortcut's repositories only when the
                        // user is on the smart-tasks page.
                        if (IsOnPage(PageId.SmartTasks))

                        {

                            Repositories = SelectedShortcut.Destinations.SaveTo.Repositories;

                            CreateShortcutRepository = SelectedShortcut.Destinations.SaveTo;

                            DoConnect = true;

                            IsSaveToPaneVisible = true;

                        }



                        SaveToConnectionErrorTitleText = GetLocalizedString("Error_Title");

                        var destType = dest.Destination.ToSaveToDestinationType();



                        // Picks the provider-specific message with the folder path text inserted.
                        // Other destination types get an empty body.
                        switch(destType)

                        {

                            case SaveToDestinationType.Dropbox:

                                SaveToConnectionErrorBodyText = string.Format(GetLocalizedString("ErrorDropboxConnectMsg"),

                                                                    GetLocalizedString("ErrorFolderPath"));

                                break;

                            case SaveToDestinationType.GoogleDrive:

                                SaveToConnectionErrorBodyText = string.Format(GetLocalizedString("ErrorGdriveConnectMsg"),

                                                                    GetLocalizedString("ErrorFolderPath"));

                                break;

                            case SaveToDestinationType.OneDrive:

                                SaveToConnectionErrorBodyText = string.Format(GetLocalizedString("ErrorOneDriveConnectMsg"),

                                                                    GetLocalizedString("ErrorFolderPath"));

                                break;     

                            default:

                                SaveToConnectionErrorBodyText = "";

                                break;

                        }



                        // Exactly one of the two validation modals is raised: the parent-folder
                        // modal for ParentFolderValidationError, the path modal for
                        // DestinationValidationError.
                        ShowSaveToPathParentFolderValidationErrorModal = dest.Error == SmartTaskConstants.ErrorStatusId.ParentFolderValidationError;

                        ShowSaveToPathValidationErrorModal = !ShowSaveToPathParentFolderValidationErrorModal;

                    }

                    else

                    {

                        isDestinationError = false;

                        JobError = true;

                        showNotifications = true;

                        // Only two error ids set extra UI here. Any other id leaves just JobError
                        // and notifications set.
                        switch (dest.Error)

                        {

                            case SmartTaskConstants.ErrorStatusId.SignedOutOrCredOr500Or404:

                                // The same error id yields an email-specific or a save-specific
                                // message depending on the destination's mode.
                                if (dest.DoSendEmail)

                                {

                                    SendEmailErrorTitleText = GetLocalizedString("Error_Title");

                                    SendEmailErrorBodyText = string.Format(GetLocalizedString("ErrorUnableSendMsg"), GetLocalizedString("IDS_SMARTTASK_EMAIL_ADDRESS"));

                                }

                                else

                                {

                                    SaveToSendErrorTitleText = GetLocalizedString("Error_Title");

                                    SaveToSendErrorBodyText = string.Format(GetLocalizedString("ErrorUnableSaveMsg"),

                                                                SelectedShortcut.Destinations.SaveTo.DisplayName);

                                }

                                break;

                            // A settings error shows the send-fail modal instead of setting texts.
                            case SmartTaskConstants.ErrorStatusId.SettingsError:

                                ShowSendFailModal = true;

                                break;

                        }

                    }

                }

            }

            // A destination validation error forces the reported result to false, even when a
            // later destination succeeded.
            postExecuteAction?.Invoke(!isDestinationError ? result : false, showNotifications);

        }

        /// <summary>
        /// Validates the selected shortcut before running it and, with gotoScan, opens the scan
        /// page passing ShellExtensionCommandEventArgs. Does nothing when no shortcut is selected.
        /// </summary>
        public async Task CheckErrorsExecuteSelectedSmartTask(DeviceDataContract device, IShellTitleBar shellTitleBar, bool bSkipPrint = false, bool gotoScan = false)

        {

            if (SelectedShortcut != null)

            {

                // When print is skipped, the printer check doesn't run and
                // ShowPrinterValidationErrorModal keeps its current value, which still gates the
                // code below.
                if (!bSkipPrint)

                {

                    ShowPrinterValidationErrorModal = await CheckPrintDestinationErrors(device, SelectedShortcut);

                }



                if (!ShowPrinterValidationErrorModal)

                {

                    if (SelectedShortcut.Destinations != null)

                    {

                        var bPrintActive = SelectedShortcut.Destinations.Print.IsSelected;



                        // Skipping print is recorded on the destination, so tracking later reports
                        // error_Skipped, and print no longer counts as active.
                        if (bSkipPrint && bPrintActive)

                        {

                            SelectedShortcut.Destinations.Print.IsSkippedByUser = true;

                            bPrintActive = false;

                        }



                        if (gotoScan)

                        {

                            // Navigation only happens when something remains to do: active print
                            // or a selected cloud destination. Otherwise the method returns
                            // without navigating.
                            if (bPrintActive || SelectedShortcut.Destinations.HasCloudSelected)

                            {

                                // Set before navigating so the completed run can tell it started
                                // from this page. The execution callback clears it on success.
                                IsExecutedFromSmartTaskPage = true;

                                object eventArgs = ShellExtensionCommandEventArgs;

                                shellTitleBar?.NavigateTo(PageId.ScanStart, eventArgs);

                            }

                        }

                    }

                }

            }

        }



        #endregion

        #region Internal Methods

        /// <summary>
        /// Saves smartTask against _selectedShortcut with retry handling. retryCount is 0 on the
        /// first call and is raised by every retry path.
        /// </summary>
        private async Task InternalSaveSmartTaskAsync(SmartTask smartTask, Action<bool> action, int retryCount = 0)

        {

            Logger?.LogEnter("Enter InternalSaveSmartTaskAsync");



            // Wraps the caller's action so that IsBusy is cleared after each completion. Retries
            // pass this wrapper on as their action, so nested attempts clear IsBusy at each level.
            Action<bool> postSaveAction = (r) =>

            {

                action?.Invoke(r);

                IsBusy = false;

            };



            try

            {

                IsBusy = true;

                // The timeout grows with the attempt: retryCount 0 gives one VaultDefaultTimeout
                // in seconds, 1 gives two, and 2 gives three.
                _smartTaskHelper.VaultServiceTimeout =

                    TimeSpan.FromSeconds((retryCount + 1) * VaultDefaultTimeout);



                bool result = await _shortcutsManager.SaveShortcut(_logonService, smartTask, _selectedShortcut);

                if (result)

                {

                    // The list is refreshed only after a successful save, and before the caller is
                    // told.
                    await RefreshShortcutsAsync();

                }

                // Resets the retry counter shown by the retry modal, because this attempt did
                // reach the server.
                _errorRetriesLeft = 0;

                postSaveAction(result);





            }

            catch (IXVEVO.SmartTasks.ApiException stEx)

            {

                // Armed for every ApiException, so dismissing any resulting modal reports false to
                // the caller and clears IsBusy.
                PostErrorAbortAction = () =>

                {

                    Logger?.LogException("ApiException PostErrorAbortAction null", stEx);

                    postSaveAction(false);

                };



                switch (stEx.StatusCode)

                {

                    case 401:

                    case 403:

                        // The credential is refreshed silently only on the first attempt
                        // (retryCount 0). Later auth failures or a failed refresh fall through to
                        // the sign-in modal.
                        bool retryOK = retryCount < 1 && _logonService != null;

                        if (retryOK)

                            retryOK = await _logonService.TryRefreshCredential();



                        if (retryOK)

                        {

                            await InternalSaveSmartTaskAsync(smartTask, postSaveAction, retryCount + 1);

                        }

                        else

                        {

                            // Runs after the user signs in again. The create/edit view is hidden
                            // during relogin and shown again before the save is retried.
                            PostSignInAction = async () =>

                            {

                                ShowCreateEditView = false;

                                await ReloginUser();

                                ShowCreateEditView = true;

                                await InternalSaveSmartTaskAsync(smartTask, postSaveAction, retryCount + 1);

                            };

                            ShowSignInModal = true;

                        }

                        break;

                    case 500:

                        // The user's retry decrements _errorRetriesLeft and saves again with a
                        // longer timeout.
                        PostErrorRetryAction = async () =>

                        {

                            _errorRetriesLeft--;

                            Logger?.LogException($"ApiException PostErrorRetryAction retry:{_errorRetriesLeft} stCode:{stEx.StatusCode}", stEx);

                            await InternalSaveSmartTaskAsync(smartTask, postSaveAction, retryCount + 1);

                        };

                        // The retry modal gets 3 with a with-retry and a no-retry message. How the
                        // count limits retries is decided inside ShowErrorRetries.
                        ShowErrorRetries(3, GetLocalizedString("Error_Title"),

                            GetLocalizedString("ErrorSaveSmartTaskWithRetryMsg"),

                            GetLocalizedString("ErrorSaveSmartTaskNoRetryMsg"));

                        break;

                    default:

                        // Any other status is final: the counter is cleared, the list refreshed
                        // and the unrecoverable modal shown. The caller's action isn't invoked
                        // here.
                        _errorRetriesLeft = 0;

                        ErrorTitleText = GetLocalizedString("Error_Title");

                        ErrorBodyText = GetLocalizedString("ErrorSaveSmartTaskNoRetryMsg");

                        await RefreshShortcutsAsync(); 

                        ShowErrorUnrecoverableModal = true;

                        break;

                }

            }

            catch (TaskCanceledException)

            {

                // A timeout or cancellation offers the same abort and retry choices as a server
                // error, with nothing logged as an exception.
                PostErrorAbortAction = () =>

                {

                    Logger?.LogInfo(LogLevel.Info, "canceledExc PostErrorAbortAction null");

                    postSaveAction(false);

                };



                PostErrorRetryAction = async () =>

                {

                    _errorRetriesLeft--;

                    Logger?.LogInfo(LogLevel.Info, $"PostErrorRetryAction retry:{_errorRetriesLeft}");

                    await InternalSaveSmartTaskAsync(smartTask, postSaveAction, retryCount + 1);

                };



                ShowErrorRetries(3, GetLocalizedString("Error_Title"),

                    GetLocalizedString("ErrorSaveSmartTaskWithRetryMsg"),

                    GetLocalizedString("ErrorSaveSmartTaskNoRetryMsg"));

            }



            Logger?.LogExit("Exit InternalSaveSmartTaskAsync");

        }



        /// <summary>
        /// Deletes _selectedShortcut with the same retry, relogin and timeout-scaling scheme as
        /// InternalSaveSmartTaskAsync.
        /// </summary>
        private async Task InternalDeleteShortcutAsync(Action<bool> action, int retryCount = 0)

        {

            Logger?.LogEnter("Enter InternalDeleteShortcutAsync");



            Action<bool> postDeleteAction = (r) =>

            {

                action?.Invoke(r);

                IsBusy = false;

            };



            try

            {

                IsBusy = true;

                // Timeout grows with retryCount exactly as in the save path.
                _smartTaskHelper.VaultServiceTimeout =

                    TimeSpan.FromSeconds((retryCount + 1) * VaultDefaultTimeout);



                bool result = await _shortcutsManager.DeleteShortcut(_logonService, _selectedShortcut);

                if (result)

                {

                    await RefreshShortcutsAsync();

                }

                _errorRetriesLeft = 0;

                postDeleteAction(result);

            }

            catch (IXVEVO.SmartTasks.ApiException stEx)

            {

                PostErrorAbortAction = () =>

                {

                    Logger?.LogException("ApiException PostErrorAbortAction null", stEx);

                    postDeleteAction(false);

                };



                switch (stEx.StatusCode)

                {

                    case 401:

                    case 403:

                        // A silent credential refresh is tried only on the first attempt.
                        // Otherwise the user must sign in before the retry.
                        bool retryOK = retryCount < 1 && _logonService != null;



                        if (retryOK)

                            retryOK = await _logonService.TryRefreshCredential();



                        if (retryOK)

                        {

                            await InternalDeleteShortcutAsync(postDeleteAction, retryCount + 1);

                        }

                        else

                        {

                            // Unlike the save path, relogin here doesn't toggle the create/edit
                            // view.
                            PostSignInAction = async () =>

                            {

                                await ReloginUser();

                                await InternalDeleteShortcutAsync(postDeleteAction, retryCount + 1);

                            };

                            ShowSignInModal = true;

                        }

                        break;

                    case 404:

                        // A 404 means the shortcut no longer exists, so the delete is reported as
                        // successful.
                        _errorRetriesLeft = 0;

                        postDeleteAction(true); //already deleted

                        break;



                    case 500:

                        PostErrorRetryAction = async () =>

                        {

                            _errorRetriesLeft--;

                            Logger?.LogException($"ApiException PostErrorRetryAction retry:{_errorRetriesLeft} stCode:{stEx.StatusCode}", stEx);

                            await InternalDeleteShortcutAsync(postDeleteAction, retryCount + 1);

                        };



                        ShowErrorRetries(3, GetLocalizedString("Error_Title"),

                        GetLocalizedString("ErrorDeleteSmartTaskWithRetryMsg"),

                        GetLocalizedString("ErrorDeleteSmartTaskNoRetryMsg"));

                        break;

                    default:

                        // The unrecoverable path here doesn't refresh the shortcut list, unlike
                        // the save path.
                        _errorRetriesLeft = 0;

                        ErrorTitleText = GetLocalizedString("Error_Title");

                        ErrorBodyText = GetLocalizedString("ErrorDeleteSmartTaskNoRetryMsg");

                        ShowErrorUnrecoverableModal = true;

                        break;

                }

            }

            catch (TaskCanceledException)

            {

                // Cancellation handling mirrors the 500 case: abort reports false, and retry
                // decrements the counter and repeats with a longer timeout.
                PostErrorAbortAction = () =>

                {

                    Logger?.LogInfo(LogLevel.Info, "canceledExc PostErrorAbortAction null");

                    postDeleteAction(false);

                };

                PostErrorRetryAction = async () =>

                {

                    _errorRetriesLeft--;

                    Logger?.LogInfo(LogLevel.Info, $"PostErrorRetryAction retry:{_errorRetriesLeft}");

                    await InternalDeleteShortcutAsync(postDeleteAction, retryCount + 1);

                };



                ShowErrorRetries(3, GetLocalizedString("Error_Title"),

                        GetLocalizedString("ErrorDeleteSmartTaskWithRetryMsg"),

                        GetLocalizedString("ErrorDeleteSmartTaskNoRetryMsg"));

            }



            Logger?.LogExit("Exit InternalDeleteShortcutAsync");

        }



        #endregion

        #region View Switching

        /// <summary>
        /// Switches to the create view: clears edit mode, hides the list and empty-state views,
        /// disables Done until the form allows it, and shows the splash text.
        /// </summary>
        public void ShowCreateSmartTask()

        {

            Logger?.LogEnter();

            IsEditMode = false;

            ShowEmptyShortcuts = false;

            ShowMyShortcutsView = false;

            EnableDoneBtn = false;

            ShowTextSplash = true;

            ShowCreateEditView = true;

            Logger?.LogExit();

        }



        /// <summary>
        /// Switches to the edit view. The destination selection and email-clicked state are cleared
        /// so no pane stays open from an earlier edit.
        /// </summary>
        public void ShowEditSmartTask()

        {

            Logger?.LogEnter();



            SmartTaskVm.SelectedDestinationListItem = null;

            ShowMyShortcutsView = false;

            EnableDoneBtn = false;

            EmailDestinationClicked = false;

            IsEditMode = true;

            ShowTextSplash = true;

            ShowCreateEditView = true;



            Logger?.LogExit();

        }



        //If navigate back to smart task page

        //Show the shortcut title and if the user 

        //has a shortcut summary saved

        public void ShowMyShortcuts()

        {

            Logger?.LogEnter();

            ShowCreateEditView = false;

            IsExecutedFromSmartTaskPage = false;

            ShowTextSplash = false;

            // SmartTaskSummaryRequired controls both the start button and the summary panel
            // together.
            if (SmartTaskSummaryRequired)

            {

                EnableStartBtn = true;

                ShowShortcutSummary = true;

            }

            else

            {

                EnableStartBtn = false;

                ShowShortcutSummary = false;

            }



            ShowMyShortcutsView = true;



            // Resets the title bar to the extension's display name for the smart-tasks page.
            ShellTitleBar?.SetTitleBarElements(_resourceInstance?.GetString("SmartTasksExtDisplayNameId"), PageId.SmartTasks);



            Logger?.LogExit();

        }



        /// <summary>
        /// The three pane methods each hide the other two panes and the splash, so at most one pane
        /// is visible, then refresh that pane's properties.
        /// </summary>
        public void ShowPrintPane()

        {

            Logger?.LogEnter();

            IsEmailPaneVisible = false;

            IsSaveToPaneVisible = false;

            ShowTextSplash = false;

            IsPrintPaneVisible = true;

            SmartTaskVm.UpdatePrintDestinationProperties();

            Logger?.LogExit();

        }



        public void ShowEmailPane()

        {

            Logger?.LogEnter();

            IsPrintPaneVisible = false;

            IsSaveToPaneVisible = false;

            ShowTextSplash = false;

            IsEmailPaneVisible = true;

            SmartTaskVm.UpdateEmailDestinationProperties();

            Logger?.LogExit();

        }



        public void ShowSaveToPane()

        {

            Logger?.LogEnter();

            IsPrintPaneVisible = false;

            IsEmailPaneVisible = false;

            ShowTextSplash = false;

            IsSaveToPaneVisible = true;

            // DoConnect is set before the save-to properties are updated.
            SmartTaskVm.DoConnect = true;

            SmartTaskVm.UpdateSaveToDestinationProperties();

            Logger?.LogExit();

        }



        /// <summary>
        /// Connects each repository named in a '+'-separated list. For example "Dropbox+OneDrive"
        /// becomes ["dropbox", "onedrive"], and a repository connects when its Destination equals
        /// one of these exactly.
        /// </summary>
        public async Task ConnectRepositoryDestinationAsync(string repoDestNames)

        {

            Logger?.LogEnter("Enter ConnectRepositoryDestinationAsync(repoDestNames)");

            try

            {

                if (string.IsNullOrEmpty(repoDestNames))

                    return;



                // Only the input is lowercased. Contains compares case-sensitively, so repository
                // Destination values must already be lowercase to match.
                string[] repos = repoDestNames.ToLower().Split(new char[] { '+' });

                if (!repos.Any())

                    return;



                if (Repositories?.Count > 0)

                    foreach (var repo in Repositories)

                    {

                        if (repos.Contains(repo.Destination))

                        {

                            // Repositories are connected one after another, with no callback and a
                            // retry count of 0. An exception stops the loop and is only logged.
                            await ConnectRepositoryDestinationAsync(repo.Destination, (Action<bool>)null, 0);

                        }

                    }

            }

            catch(Exception ex)

            {

                Logger?.LogException("ConnectRepositoryDestinationAsync(repoDestNames)", ex);

            }

            finally

            {

                Logger?.LogExit("Exit ConnectRepositoryDestinationAsync(repoDestNames)");

            }

        }



        /// <summary>
        /// Closes the create-success modal and returns to the list. The summary flag is cleared
        /// first, so ShowMyShortcuts hides the summary and disables Start.
        /// </summary>
        public void PostCreateOkBtnClicked()

        {

            ShellTitleBar?.SetTitleBarElements(_resourceInstance?.GetString("SmartTasksExtDisplayNameId"), PageId.SmartTasks);



            ShowShortcutCreateSuccessModal = false;

            IsEditMode = false;

            SmartTaskSummaryRequired = false;



            ShowMyShortcuts();

        }



        /// <summary>
        /// Same return to the list as the create-OK path, but it closes the saved-shortcut and
        /// extension-dialog success modals instead.
        /// </summary>
        public void PostBackToSmartTaskBtnClicked()

        {

            ShowSavedShortcutModal = false;

            ShowShortcutCreateSuccessModalExtDialog = false;

            IsEditMode = false;

            SmartTaskSummaryRequired = false;



            ShowMyShortcuts();

        }



        public async Task PostStartSmartTaskBtnClicked()

        {

            ShowShortcutCreateSuccessModalExtDialog = false;

            IsEditMode = false;

            // Selects the shortcut to run before checking errors with gotoScan. Print isn't
            // skipped, so the printer validation runs.
            SelectSmartTaskForExecution();



            await CheckErrorsExecuteSelectedSmartTask(CurrentDevice, ShellTitleBar, gotoScan: true);

        }



        #endregion

    }



}
