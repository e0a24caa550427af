/*
 * Runs the Smart Tasks page as a set of flags the view binds to. Each step sets a Show... flag,
 * the view shows the matching modal, and the modal's button handler clears the flag and carries
 * on. Follow-up work is kept in PostSignInAction, PostErrorRetryAction and PostErrorAbortAction;
 * every handler takes the delegate and clears it before running it, so each one runs at most once.
 * A run goes from selecting the Smart Task, through the printer check and a file pick, to
 * ExecuteShortcutAsync, and its outcome is reported through JobInProgress, JobDone and JobError.
 * Cloud work goes through the shortcuts manager with the logon service, and failures are logged
 * and turned into modals instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.SmartTasks;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// <summary>
    /// The Smart Tasks page: the signed-in user's Smart Tasks (listed, sorted, synced to the
    /// printer), the one being created or edited, running the selected one on a file, and the
    /// modals each step may show. The view shows a modal while its Show... flag is set and runs
    /// the flag's commands from its buttons.
    /// </summary>
    public partial class SmartTasksMainViewModel
    {
        private static readonly Regex EmailAddress = new Regex(@"^[^@\s,;]+@[^@\s,;]+\.[^@\s,;]+$");

        private bool _useServiceDiscovery;
        private bool _useMosaic;
        private bool _saveSortOrder;
        /// <summary>
        /// Set only while ErrorModalRetryClick is awaiting a retry, so that ShowErrorRetries keeps
        /// the current retries-left count instead of resetting it.
        /// </summary>
        private bool _errorRetrying;
        private bool _isInitializing;
        /// <summary>
        /// Backs SmartTaskSummaryRequired; ExitWithoutSavingModal_Yes_Click and
        /// DeleteSmartTaskAsync set it before the list is shown again.
        /// </summary>
        private bool _smartTaskSummaryRequired;
        private bool _doConnect;
        /// <summary>
        /// The save-to destination the view is working with; it is kept here and passed to the
        /// view, and this class never reads it.
        /// </summary>
        private SaveToDestination _createShortcutRepository;
        private string _saveToConnectionErrorTitleText;
        private string _saveToConnectionErrorBodyText;
        private string _sendEmailErrorTitleText;
        private string _sendEmailErrorBodyText;
        private string _saveToSendErrorTitleText;
        private string _saveToSendErrorBodyText;
        private bool _showSaveToPathValidationErrorModal;
        private bool _showSaveToPathParentFolderValidationErrorModal;
        private bool _showSendFailModal;

        /// <summary>
        /// Only shortcutsManager is checked for null and throws; every other dependency is stored
        /// as given.
        /// </summary>
        public SmartTasksMainViewModel(IShortcutsManager shortcutsManager, ISmartTaskHelper smartTaskHelper, IAppSettings appSettings,
            IHPSystemUtilities sysUtils, IResourceInstance resourceInstance, ILogonService logonService, IDeviceManager deviceManager,
            IConnectionHelper connectionHelper, IHPFileSystem fileSystem, ILogHelper logger)
            : base(PageId.SmartTasks)
        {
            _shortcutsManager = shortcutsManager ?? throw new ArgumentNullException(nameof(shortcutsManager));
            _smartTaskHelper = smartTaskHelper;
            _appSettings = appSettings;
            _sysUtils = sysUtils;
            _resourceInstance = resourceInstance;
            _logonService = logonService;
            _deviceManager = deviceManager;
            _connectionHelper = connectionHelper;
            _fileSystem = fileSystem;
            Logger = logger;
            // The repositories are named as Mosaic names them; the service addresses are the
            // settings file's, so no service discovery is needed. A sort the user chooses is kept.
            _useMosaic = true;
            _saveSortOrder = true;
            Repositories = new ObservableCollection<CloudDestinationType>();
            // Fills the copies picker with the strings "1" through "99". PrintFilesAsync parses
            // the chosen one back into a number.
            PrintCopiesList = Enumerable.Range(1, 99).Select(n => n.ToString()).ToList();
            // Created last so that every field it may reach through this page is already assigned;
            // it receives this page and the same manager and resources.
            SmartTaskVm = new SmartTaskViewModel(this, shortcutsManager, resourceInstance);
        }

        #region Properties

        /// <summary>
        /// The tile's command the page was opened with; handed on to the scan page.
        /// </summary>
        public object ShellExtensionCommandEventArgs { get; set; }

        /// <summary>
        /// Set for the length of the sync and repository-connect calls and cleared after them,
        /// including when they throw.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Set by Initialize before the repositories and Smart Tasks are loaded.
        /// </summary>
        public bool IsInitializing
        {
            get => _isInitializing;
            set => SetProperty(ref _isInitializing, value);
        }

        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        public bool ShowCreateEditView
        {
            get => _showCreateEditView;
            set => SetProperty(ref _showCreateEditView, value);
        }

        public bool ShowMyShortcutsView
        {
            get => _showMyShortcutsView;
            set => SetProperty(ref _showMyShortcutsView, value);
        }

        public bool ShowEmptyShortcuts
        {
            get => _showEmptyShortcuts;
            set => SetProperty(ref _showEmptyShortcuts, value);
        }

        public bool ShowShortcutSummary
        {
            get => _showShortcutSummary;
            set => SetProperty(ref _showShortcutSummary, value);
        }

        /// <summary>
        /// Whether the list comes back with the selected Smart Task's summary.
        /// </summary>
        public bool SmartTaskSummaryRequired
        {
            get => _smartTaskSummaryRequired;
            set => SetProperty(ref _smartTaskSummaryRequired, value);
        }

        public bool ShowTextSplash
        {
            get => _showTextSplash;
            set => SetProperty(ref _showTextSplash, value);
        }

        /// <summary>
        /// Backed by _showSmartTasksScan_3M; the two names refer to the same flag.
        /// </summary>
        public bool ShowSmartTasksScan_Flyout
        {
            get => _showSmartTasksScan_3M;
            set => SetProperty(ref _showSmartTasksScan_3M, value);
        }

        /// <summary>
        /// The Smart Task picked in the list. SelectSmartTaskForExecution copies it to
        /// SelectedShortcut when a run starts, and DeleteSmartTaskAsync clears it after a delete.
        /// </summary>
        public ShortcutViewModel ItemSelected
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public bool EnableStartBtn
        {
            get => _enableStartBtn;
            set => SetProperty(ref _enableStartBtn, value);
        }

        /// <summary>
        /// Whether the Smart Task being edited can be saved: it has a destination.
        /// </summary>
        public bool EnableDoneBtn
        {
            get => _enableDoneBtn;
            set => SetProperty(ref _enableDoneBtn, value);
        }

        public bool EmailDestinationClicked
        {
            get => _emailDestinationClicked;
            set => SetProperty(ref _emailDestinationClicked, value);
        }

        /// <summary>
        /// The e-mail recipients as typed, separated by commas, semicolons or spaces.
        /// </summary>
        public string SmartTaskRecipients
        {
            get => _smartTaskRecipients;
            set => SetProperty(ref _smartTaskRecipients, value);
        }

        public bool IsExecutedFromSmartTaskPage
        {
            get => _isExecutedFromSmartTaskPage;
            set => SetProperty(ref _isExecutedFromSmartTaskPage, value);
        }

        public bool IsErrorDuringShortcutRefresh
        {
            get => _isErrorDuringShortcutRefresh;
            set => SetProperty(ref _isErrorDuringShortcutRefresh, value);
        }

        public bool NetworkErrorDuringSignIn
        {
            get => _networkErrorDuringSignIn;
            set => SetProperty(ref _networkErrorDuringSignIn, value);
        }

        /// <summary>
        /// While set, the save-to pane connects the repositories turned on.
        /// </summary>
        public bool DoConnect
        {
            get => _doConnect;
            set => SetProperty(ref _doConnect, value);
        }

        public SaveToDestination CreateShortcutRepository
        {
            get => _createShortcutRepository;
            set => SetProperty(ref _createShortcutRepository, value);
        }

        /// <summary>
        /// Raised when the picked files are handed to ExecuteShortcutAsync. It is cleared by the
        /// result callback and again after the call, so it goes down even if the callback never
        /// runs.
        /// </summary>
        public bool JobInProgress
        {
            get => _jobInProgress;
            set => SetProperty(ref _jobInProgress, value);
        }

        /// <summary>
        /// The result callback of a run sets this and JobError to opposite values: JobDone is true
        /// and JobError false for a successful run, and the reverse for a failed one.
        /// </summary>
        public bool JobDone
        {
            get => _jobDone;
            set => SetProperty(ref _jobDone, value);
        }

        public bool JobError
        {
            get => _jobError;
            set => SetProperty(ref _jobError, value);
        }

        /// <summary>
        /// Set when a run starts so the status area appears; nothing here clears it.
        /// </summary>
        public bool ShowStatus
        {
            get => _showStatus;
            set => SetProperty(ref _showStatus, value);
        }

        public bool ShowNotifications
        {
            get => _showNotifications;
            set => SetProperty(ref _showNotifications, value);
        }

        public bool ShowWelcomeModal
        {
            get => _showWelcomeModal;
            set => SetProperty(ref _showWelcomeModal, value);
        }

        public bool ShowSignInModal
        {
            get => _showSignInModal;
            set => SetProperty(ref _showSignInModal, value);
        }

        /// <summary>
        /// Holds the title for both the recoverable and the unrecoverable error modal. Whichever
        /// method raises a modal writes this and ErrorBodyText first.
        /// </summary>
        public string ErrorTitleText
        {
            get => _errorTitleText;
            set => SetProperty(ref _errorTitleText, value);
        }

        public string ErrorBodyText
        {
            get => _errorBodyText;
            set => SetProperty(ref _errorBodyText, value);
        }

        public bool ShowErrorUnrecoverableModal
        {
            get => _showErrorUnrecoverableModal;
            set => SetProperty(ref _showErrorUnrecoverableModal, value);
        }

        /// <summary>
        /// The error modal that offers to retry.
        /// </summary>
        public bool ShowErrorRecoverableModal
        {
            get => _showErrorRecoverableModal;
            set => SetProperty(ref _showErrorRecoverableModal, value);
        }

        /// <summary>
        /// Run when the user gives up after an error (closes the error or sign-in modal).
        /// </summary>
        public Action PostErrorAbortAction { get; set; }

        /// <summary>
        /// Run when the user retries after an error.
        /// </summary>
        public Func<Task> PostErrorRetryAction { get; set; }

        /// <summary>
        /// Run when the user signs in from the sign-in modal.
        /// </summary>
        public Func<Task> PostSignInAction { get; set; }

        public bool ShowDeleteShortcutModal
        {
            get => _showDeleteShortcutModal;
            set => SetProperty(ref _showDeleteShortcutModal, value);
        }

        public bool ShowExitWithoutSavingModal
        {
            get => _showExitWithoutSavingModal;
            set => SetProperty(ref _showExitWithoutSavingModal, value);
        }

        /// <summary>
        /// The first Smart Task the user has made is saved.
        /// </summary>
        public bool ShowShortcutCreateSuccessModal
        {
            get => _showCreateShortcutSuccess;
            set => SetProperty(ref _showCreateShortcutSuccess, value);
        }

        /// <summary>
        /// A new Smart Task is saved: start it, see it, go back to the list or home.
        /// </summary>
        public bool ShowShortcutCreateSuccessModalExtDialog
        {
            get => _showSavedShortcutModalExt;
            set => SetProperty(ref _showSavedShortcutModalExt, value);
        }

        /// <summary>
        /// The Smart Task edited is saved.
        /// </summary>
        public bool ShowSavedShortcutModal
        {
            get => _showSavedShortcutModal;
            set => SetProperty(ref _showSavedShortcutModal, value);
        }

        public bool ShowLearnMoreModal
        {
            get => _showLearnMoreModal;
            set => SetProperty(ref _showLearnMoreModal, value);
        }

        public bool ShowEmptySmartTaskTitleModal
        {
            get => _showEmptySmartTaskTitleModal;
            set => SetProperty(ref _showEmptySmartTaskTitleModal, value);
        }

        public bool ShowInvalidRecipientsModal
        {
            get => _showInvalidRecipientsModal;
            set => SetProperty(ref _showInvalidRecipientsModal, value);
        }

        public bool ShowEmptyRecipientsModal
        {
            get => _showEmptyRecipientsModal;
            set => SetProperty(ref _showEmptyRecipientsModal, value);
        }

        public bool ShowEmptyEmailSubjectValidationModal
        {
            get => _showEmptyEmailSubjectValidationModal;
            set => SetProperty(ref _showEmptyEmailSubjectValidationModal, value);
        }

        /// <summary>
        /// The print destination check failed; PvemErrorTitle and PvemErrorText say why.
        /// </summary>
        public bool ShowPrinterValidationErrorModal
        {
            get => _showPrinterValidationErrorModal;
            set => SetProperty(ref _showPrinterValidationErrorModal, value);
        }

        /// <summary>
        /// Printing failed, so the run stopped.
        /// </summary>
        public bool ShowCancelPrintErrorModal
        {
            get => _showCancelPrintErrorModal;
            set => SetProperty(ref _showCancelPrintErrorModal, value);
        }

        /// <summary>
        /// Holds the title for the printer validation modal; it is filled when the print
        /// destination is checked, before ShowPrinterValidationErrorModal is raised.
        /// </summary>
        public string PvemErrorTitle
        {
            get => _pvemErrorTitle;
            set => SetProperty(ref _pvemErrorTitle, value);
        }

        public string PvemErrorText
        {
            get => _pvemErrorText;
            set => SetProperty(ref _pvemErrorText, value);
        }

        /// <summary>
        /// The run may go on without printing.
        /// </summary>
        public bool ShowPvemSkipButton
        {
            get => _showPvemSkipButton;
            set => SetProperty(ref _showPvemSkipButton, value);
        }

        /// <summary>
        /// The user may go home to set the printer up.
        /// </summary>
        public bool ShowPvemHomeButton
        {
            get => _showPvemHomeButton;
            set => SetProperty(ref _showPvemHomeButton, value);
        }

        public string SaveToConnectionErrorTitleText
        {
            get => _saveToConnectionErrorTitleText;
            set => SetProperty(ref _saveToConnectionErrorTitleText, value);
        }

        public string SaveToConnectionErrorBodyText
        {
            get => _saveToConnectionErrorBodyText;
            set => SetProperty(ref _saveToConnectionErrorBodyText, value);
        }

        public bool ShowSaveToPathValidationErrorModal
        {
            get => _showSaveToPathValidationErrorModal;
            set => SetProperty(ref _showSaveToPathValidationErrorModal, value);
        }

        public bool ShowSaveToPathParentFolderValidationErrorModal
        {
            get => _showSaveToPathParentFolderValidationErrorModal;
            set => SetProperty(ref _showSaveToPathParentFolderValidationErrorModal, value);
        }

        public string SendEmailErrorTitleText
        {
            get => _sendEmailErrorTitleText;
            set => SetProperty(ref _sendEmailErrorTitleText, value);
        }

        public string SendEmailErrorBodyText
        {
            get => _sendEmailErrorBodyText;
            set => SetProperty(ref _sendEmailErrorBodyText, value);
        }

        public string SaveToSendErrorTitleText
        {
            get => _saveToSendErrorTitleText;
            set => SetProperty(ref _saveToSendErrorTitleText, value);
        }

        public string SaveToSendErrorBodyText
        {
            get => _saveToSendErrorBodyText;
            set => SetProperty(ref _saveToSendErrorBodyText, value);
        }

        public bool ShowSendFailModal
        {
            get => _showSendFailModal;
            set => SetProperty(ref _showSendFailModal, value);
        }

        #endregion

        #region The page

        /// <summary>
        /// Starts the page: the welcome modal on the first visit, the sign-in modal for a user not
        /// signed in; else the repositories, the Smart Tasks and the printer's syncing.
        /// </summary>
        public async Task Initialize()
        {
            // The Logger may be null, so every log call in this class goes through ?. and logging
            // never throws here.
            Logger?.LogEnter("Enter Initialize");
            // Records the printer chosen at the time the page opens; the sync and run steps later
            // use this value.
            CurrentDevice = _deviceManager?.SelectedItem;
            // The welcome check comes first. A first-time visitor sees the welcome modal even if
            // not signed in, and the sign-in is asked for later by the welcome handlers.
            if (!await _appSettings.HasVisitedPage("SmartTasksWelcomeScreenViewed"))
            {
                ShowWelcomeModal = true;
            }
            else if (!IsSignedIn)
            {
                // After the user signs in from the modal, PostSignInModalSignInClick runs this as
                // the "already have Smart Tasks" path.
                PostSignInAction = () => WelcomeProceed(false);
                ShowSignInModal = true;
            }
            else
            {
                IsInitializing = true;
                // The three loads are awaited one after another, so each starts only after the
                // previous one has finished.
                await CreateCloudDestinationsCollection(UseServiceDiscovery);
                await RefreshShortcutsAsync();
                await EvaluateSyncingAsync();
                // The flag is cleared before a new Smart Task is started, so a later call to
                // Initialize does not open the create view again.
                if (_getStarted)
                {
                    _getStarted = false;
                    InitializeShortcutForNew();
                }
            }
            Logger?.LogExit("Exit Initialize");
        }

        public async Task SignInUser()
        {
            Logger?.LogEnter("Enter SignInUser");
            // The status callback only logs; the outcome of the sign-in is read afterwards through
            // IsSignedIn.
            await _logonService.SignInUser(false, status => Logger?.LogInfo(LogLevel.Info, $"SignInUser status {status}"));
            // Raising both change notifications makes bound views re-read the sign-in state, which
            // the logon service changed without going through a property setter here.
            OnPropertyChanged(nameof(IsSignedIn));
            OnPropertyChanged(nameof(IsNotSignedIn));
            Logger?.LogExit("Exit SignInUser");
        }

        /// <summary>
        /// Signs the user in again, for a session the services no longer take.
        /// </summary>
        private async Task ReloginUser()
        {
            // Logging out first drops the old session, so the following SignInUser asks the user
            // to sign in again instead of reusing it.
            await _logonService.Logout();
            await SignInUser();
        }

        /// <summary>
        /// Runs the action with the internet there; else the offline action, or with none an
        /// error modal whose retry checks again.
        /// </summary>
        private async Task CheckInternet(Func<Task> action, Action offlineAction = null)
        {
            // The internet check happens at call time. With the internet up, the action is awaited
            // and any exception it throws reaches the caller.
            if (_connectionHelper.IsInternetAvailable())
            {
                await action();
            }
            else if (offlineAction != null)
            {
                offlineAction();
            }
            else
            {
                Logger?.LogError("CheckInternet: no internet");
                ErrorTitleText = GetLocalizedString("InternetErrorTitle");
                // NetworkErrorDuringSignIn selects the sign-in wording of the body text; otherwise
                // the generic retry wording is used.
                ErrorBodyText = GetLocalizedString(NetworkErrorDuringSignIn ? "ErrorSignInNoInternetMsg" : "InternetDisconnectedWithRetryMsg");
                // Clearing the abort action makes Cancel simply close the modal. Retry repeats the
                // whole check with the same action and offline action, so the user can retry as
                // often as needed until the internet is back.
                PostErrorAbortAction = null;
                PostErrorRetryAction = () => CheckInternet(action, offlineAction);
                ShowErrorRecoverableModal = true;
            }
        }

        public bool IsOnPage(PageId pageId)
        {
            // With no title bar the left side is null, and comparing null with a page id is false,
            // so the page never counts as current.
            return ShellTitleBar?.CurrentNavPageId == pageId;
        }

        private string GetLocalizedString(string resourceId)
        {
            // A missing instance or a missing resource gives visible text naming the id, never
            // null, so bound texts always show something.
            return _resourceInstance?.GetString(resourceId) ?? $"Missing string: {resourceId}";
        }

        /// <summary>
        /// Back to the previous page is not offered while a modal the user must answer is shown.
        /// </summary>
        private bool IgnoreBackEvents()
        {
            // Only the shortcut-exists and sign-in-error modals block going back; other modals do
            // not.
            return ShowShortcutExistsModal || ShowSignInErrorModal;
        }

        public Task RefreshShortcutsAsync()
        {
            // Calls the overload that reports whether the load succeeded. After a failed load the
            // views stay as they were; after a successful one the list or the empty state is
            // shown.
            return RefreshShortcutsAsync(loaded =>
            {
                if (loaded)
                {
                    ShowListOrEmpty();
                }
            });
        }

        private void ShowListOrEmpty()
        {
            // The empty state hides the list, the create/edit view and the summary together, so
            // none of them stays visible behind it.
            ShowEmptyShortcuts = !Shortcuts.Any();
            if (ShowEmptyShortcuts)
            {
                ShowCreateEditView = false;
                ShowMyShortcutsView = false;
                ShowShortcutSummary = false;
            }
            else
            {
                ShowMyShortcuts();
            }
        }

        /// <summary>
        /// Whether the printer can have the user's Smart Tasks synced, and whether they are.
        /// </summary>
        private async Task EvaluateSyncingAsync()
        {
            try
            {
                // A null session means the printer cannot sync. A session without an Id means it
                // can sync but is not synced. A session with an Id means it is synced.
                var session = await _shortcutsManager.EvaluateSessionSupportAsync(_logonService, CurrentDevice, _deviceManager);
                IsSyncSupported = session != null;
                // Writes the field instead of the IsSynced property and then raises the change
                // itself, so the view updates without running the property's setter.
                _isSynced = session?.Id != null;
                OnPropertyChanged(nameof(IsSynced));
            }
            catch (Exception e)
            {
                // On failure the flags keep their earlier values and nothing is shown to the user.
                Logger?.LogException("EvaluateSyncingAsync", e);
            }
        }

        /// <summary>
        /// Syncs the Smart Tasks to the printer, or stops; where that fails the switch goes back
        /// and an error shows.
        /// </summary>
        private async void ProcessSyncing(bool isSynced)
        {
            // This is async void, so callers cannot await it. Every service call is therefore
            // wrapped here, and its outcome is shown only through IsBusy, IsSynced and the error
            // modal.
            Logger?.LogEnter($"Enter ProcessSyncing {isSynced}");
            var done = false;
            IsBusy = true;
            try
            {
                // isSynced is the state the user asked for: true enables syncing and false
                // disables it. An exception leaves done false.
                done = isSynced
                    ? await _shortcutsManager.EnableSyncing(_logonService, CurrentDevice, _deviceManager)
                    : await _shortcutsManager.DisableSyncing(_logonService, CurrentDevice, _deviceManager);
            }
            catch (Exception e)
            {
                Logger?.LogException("ProcessSyncing", e);
            }
            IsBusy = false;
            if (!done)
            {
                // Puts the switch back. For example, if the user turns it on and enabling fails,
                // _isSynced becomes false again and the view is notified.
                _isSynced = !isSynced;
                OnPropertyChanged(nameof(IsSynced));
                ErrorTitleText = GetLocalizedString("Error_Title");
                ErrorBodyText = GetLocalizedString("ErrorSyncSmartTasksMsg");
                // There is nothing to undo after the modal closes, so OK only hides it.
                PostErrorAbortAction = null;
                ShowErrorUnrecoverableModal = true;
            }
            Logger?.LogExit("Exit ProcessSyncing");
        }

        #endregion

        #region Welcome and sign-in

        /// <summary>
        /// Get started leads into creating a Smart Task; "already have" only loads the existing
        /// ones.
        /// </summary>
        public async void WelcomeGetStartedClick()
        {
            ShowWelcomeModal = false;
            await WelcomeProceed(true);
        }

        public async void WelcomeAlreadyHaveClicked()
        {
            ShowWelcomeModal = false;
            await WelcomeProceed(false);
        }

        /// <summary>
        /// Leaves Smart Tasks; the welcome is not shown again.
        /// </summary>
        public void WelcomeSkipClicked()
        {
            // The welcome is marked as viewed before leaving, so the check in Initialize skips the
            // welcome on the next visit.
            SetSmartTasksWelcomeScreenViewed();
            ShellTitleBar?.GoBack();
        }

        private async void PostSignInModalSignInClick()
        {
            ShowSignInModal = false;
            // Taken and cleared before it is run, so a second click cannot run the same action
            // twice. With nothing stored, the page starts the way a returning user would.
            var signIn = PostSignInAction;
            PostSignInAction = null;
            await (signIn ?? (() => WelcomeProceed(false)))();
        }

        /// <summary>
        /// Gives up what needed the sign-in; a user still not signed in leaves Smart Tasks.
        /// </summary>
        private void PostSignInModalCancelClick()
        {
            ShowSignInModal = false;
            PostSignInAction = null;
            // Runs the stored abort once, before deciding whether to leave. A user who is now
            // signed in stays on the page.
            var abort = PostErrorAbortAction;
            PostErrorAbortAction = null;
            abort?.Invoke();
            if (!IsSignedIn)
            {
                // LoginCancelled is set before going back so that code reading it after navigation
                // knows the sign-in was dropped.
                LoginCancelled = true;
                ShellTitleBar?.GoBack();
            }
        }

        private async void PostSignInErrorModalRetryClick()
        {
            ShowSignInErrorModal = false;
            ShowTimeCheckError = false;
            // Retries with the same _getStarted choice as the attempt that failed.
            await WelcomeProceed(_getStarted);
        }

        private void PostSignInErrorModalCancelClick()
        {
            ShowSignInErrorModal = false;
            ShowTimeCheckError = false;
            ShellTitleBar?.GoBack();
        }

        #endregion

        #region Errors

        /// <summary>
        /// Shows the error with the retries left (the given number, unless a retry is running):
        /// with one left the user may retry, else only close.
        /// </summary>
        private void ShowErrorRetries(int retries, string title, string withRetryMessage, string noRetryMessage)
        {
            // A fresh error sets the count to the given number. During a retry the count is kept,
            // so the retry cannot renew it.
            if (!_errorRetrying)
            {
                _errorRetriesLeft = retries;
            }
            ErrorTitleText = title;
            // Any count above zero offers a retry with its message; zero or less shows the
            // close-only modal with the other message.
            ErrorBodyText = _errorRetriesLeft > 0 ? withRetryMessage : noRetryMessage;
            if (_errorRetriesLeft > 0)
            {
                ShowErrorRecoverableModal = true;
            }
            else
            {
                ShowErrorUnrecoverableModal = true;
            }
        }

        private async void ErrorModalRetryClick()
        {
            ShowErrorRecoverableModal = false;
            // Taken and cleared first, so a retry that fails again must supply a new retry action.
            var retry = PostErrorRetryAction;
            PostErrorRetryAction = null;
            _errorRetrying = true;
            try
            {
                // A missing retry action awaits an already completed task, so the click does
                // nothing else.
                await (retry?.Invoke() ?? Task.CompletedTask);
            }
            finally
            {
                // Cleared in finally, so a retry that throws still ends the retrying state before
                // the exception leaves this async void method.
                _errorRetrying = false;
            }
        }

        private void PostErrorModalOkClick()
        {
            ShowErrorUnrecoverableModal = false;
            // The abort is read and cleared before it is invoked, so an abort that raises a new
            // error can store its own actions without those being wiped.
            var abort = PostErrorAbortAction;
            PostErrorAbortAction = null;
            abort?.Invoke();
        }

        private void PostErrorModalCancelClick()
        {
            ShowErrorRecoverableModal = false;
            // Dropping the retry means a later Retry click cannot run it after the user has
            // cancelled.
            PostErrorRetryAction = null;
            var abort = PostErrorAbortAction;
            PostErrorAbortAction = null;
            abort?.Invoke();
        }

        private void InvalidRecipientsModalOkClick()
        {
            ShowInvalidRecipientsModal = false;
        }

        private void EmptyEmailRecipientModalOkClick()
        {
            ShowEmptyRecipientsModal = false;
        }

        private void EmptyEmailSubjectModalOkClick()
        {
            ShowEmptyEmailSubjectValidationModal = false;
        }

        private void SmartTaskExistsModalOkClick()
        {
            ShowShortcutExistsModal = false;
        }

        private void EmptySmartTaskTitleOkClick()
        {
            ShowEmptySmartTaskTitleModal = false;
        }

        private void PostLearnMoreCloseBtnClicked()
        {
            ShowLearnMoreModal = false;
        }

        #endregion

        #region Create, edit, save and delete

        /// <summary>
        /// Saves the Smart Task edited when its title is free and its e-mail has valid recipients
        /// and a subject; else shows the modal that says what is wrong.
        /// </summary>
        private async Task ValidateAndSaveSmartTask(Action<bool> postSaveAction)
        {
            var title = SmartTaskVm.SelectedShortcutTitle;
            // A title is taken when another Smart Task has it and either has no Uuid or has a Uuid
            // other than the one being edited. Editing a Smart Task without renaming it passes.
            // For a new Smart Task, where _selectedShortcut is null, any Smart Task with the same
            // title blocks the save. The comparison is exact, so "Scan" and "scan" differ.
            if (Shortcuts.Any(s => s.Title == title && (s.Uuid == null || s.Uuid != _selectedShortcut?.Uuid)))
            {
                ShowShortcutExistsModal = true;
                return;
            }
            var email = SmartTaskVm.SelectedShortcutDestinations.Email;
            if (email.IsSelected)
            {
                var recipients = (SmartTaskRecipients ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (recipients.Count == 0)
                {
                    ShowEmptyRecipientsModal = true;
                    return;
                }
                // A single bad address blocks the whole save; no recipients are stored until every
                // one of them matches.
                if (recipients.Any(r => !EmailAddress.IsMatch(r)))
                {
                    ShowInvalidRecipientsModal = true;
                    return;
                }
                if (string.IsNullOrWhiteSpace(email.Subject))
                {
                    ShowEmptyEmailSubjectValidationModal = true;
                    return;
                }
                // Replaces any recipients stored earlier, so an address deleted from the text does
                // not stay on the Smart Task.
                email.Recipients.Clear();
                email.Recipients.AddRange(recipients);
                // A null message becomes empty text before saving; an empty subject is refused
                // instead.
                email.Message = email.Message ?? string.Empty;
            }
            await SaveSmartTaskAsync(postSaveAction);
        }

        /// <summary>
        /// The saved modal: for an edit, back to the list; for the user's first Smart Task, a
        /// welcome to it; else the choice to start it, see it, or go back or home.
        /// </summary>
        private void ShowSaveSuccessModalDialog()
        {
            // Edit mode is checked before the count, so editing always shows the plain saved
            // modal, even when only one Smart Task exists.
            if (IsEditMode)
            {
                ShowSavedShortcutModal = true;
            }
            else if (Shortcuts.Count == 1)
            {
                ShowShortcutCreateSuccessModal = true;
            }
            else
            {
                ShowShortcutCreateSuccessModalExtDialog = true;
            }
        }

        private void PostBackToSmartAppHomeBtnClicked()
        {
            ShowShortcutCreateSuccessModalExtDialog = false;
            // Edit mode is cleared before leaving, so coming back does not open the editor on a
            // stale state.
            IsEditMode = false;
            ShellTitleBar?.NavigateTo(PageId.HomePage, null);
        }

        /// <summary>
        /// Shows the summary of the Smart Task just saved.
        /// </summary>
        private void PostContinueBtnClicked()
        {
            ShowShortcutCreateSuccessModalExtDialog = false;
            IsContinueClicked = true;
            IsEditMode = false;
            // Finds the saved Smart Task again by the title just saved, which the uniqueness check
            // keeps unique. If no Smart Task has that title, the selection becomes null.
            SetSelectedSmartTask(Shortcuts.FirstOrDefault(s => s.Title == SmartTaskVm.SelectedShortcutTitle));
            ShowMyShortcuts();
        }

        private void CancelBtnClick()
        {
            // Cancel always asks first; nothing is dropped until the user confirms with Yes.
            ShowExitWithoutSavingModal = true;
        }

        /// <summary>
        /// Leaves the Smart Task unsaved: back to its summary when it was being edited.
        /// </summary>
        private void ExitWithoutSavingModal_Yes_Click()
        {
            ShowExitWithoutSavingModal = false;
            EditCreateCancelled = true;
            // Read before IsEditMode is cleared on the next line. Reversing the two would always
            // make this false, and the summary of the edited Smart Task would never come back.
            SmartTaskSummaryRequired = IsEditMode && SelectedShortcut != null;
            IsEditMode = false;
            ShowListOrEmpty();
        }

        private void ExitWithoutSavingModal_No_Click()
        {
            ShowExitWithoutSavingModal = false;
        }

        private void SmartTaskDeleteBtnClick()
        {
            ShowDeleteShortcutModal = true;
        }

        private void EditDeleteBtnClick()
        {
            ShowDeleteShortcutModal = true;
        }

        private void DeleteCancelModalBtnClick()
        {
            ShowDeleteShortcutModal = false;
        }

        public async Task DeleteSmartTaskAsync()
        {
            // The modal closes first. On a failed delete the page stays as it was and does not
            // change mode or selection.
            ShowDeleteShortcutModal = false;
            await DeleteShortcutAsync(deleted =>
            {
                if (deleted)
                {
                    IsEditMode = false;
                    SmartTaskSummaryRequired = false;
                    ItemSelected = null;
                    ShowListOrEmpty();
                }
            });
        }

        /// <summary>
        /// Adds the e-mail address of a contact the user picks to the recipients.
        /// </summary>
        public async Task PickContact()
        {
            var contact = await _sysUtils.PickContact(new[] { ContactInfoType.Email });
            // Takes the first non-empty address, looking through the e-mail details in order and,
            // within each, at Work, then Personal, then the others. A contact without one adds
            // nothing.
            var address = contact?.Details.Where(d => d.Type == ContactInfoType.Email)
                .SelectMany(d => new[] { d.Work, d.Personal }.Concat(d.Others))
                .FirstOrDefault(a => !string.IsNullOrEmpty(a));
            if (address != null)
            {
                SmartTaskRecipients = string.IsNullOrWhiteSpace(SmartTaskRecipients) ? address : SmartTaskRecipients.TrimEnd(',', ' ') + ", " + address;
                // The recipients text changed outside the editor, so the e-mail destination's
                // properties are refreshed from it.
                SmartTaskVm.UpdateEmailDestinationProperties();
            }
        }

        /// <summary>
        /// Connects a cloud repository: the user lets Smart Tasks save there where it may not yet.
        /// </summary>
        public async Task ConnectRepositoryDestinationAsync(string destination, Action<bool> postConnectAction, int retryCount)
        {
            Logger?.LogEnter($"Enter ConnectRepositoryDestinationAsync {destination}");
            var connected = false;
            IsBusy = true;
            try
            {
                // The timeout grows with each retry: retryCount 0 allows one TenzingDefaultTimeout
                // in seconds, and 2 allows three. The value stays in effect until the next call
                // sets it again.
                _smartTaskHelper.TenzingServiceTimeout = TimeSpan.FromSeconds((retryCount + 1) * TenzingDefaultTimeout);
                connected = await _shortcutsManager.ConnectCloudDestination(_logonService, destination);
            }
            catch (Exception e)
            {
                Logger?.LogException("ConnectRepositoryDestinationAsync", e);
            }
            IsBusy = false;
            // A destination not in Repositories keeps no state, but the callback below is still
            // told the result.
            var repository = Repositories?.FirstOrDefault(r => r.Destination == destination);
            if (repository != null)
            {
                // Every attempt ends in either Connected or ConnectedFailure, never in an
                // in-between state.
                repository.ConnectionState = connected ? SmartTaskConstants.RepositoryConnectionState.Connected : SmartTaskConstants.RepositoryConnectionState.ConnectedFailure;
            }
            postConnectAction?.Invoke(connected);
            Logger?.LogExit($"Exit ConnectRepositoryDestinationAsync {connected}");
        }

        #endregion

        #region Running a Smart Task

        /// <summary>
        /// Runs the selected Smart Task on files the user picks, once its print destination
        /// passes the check.
        /// </summary>
        public Task StartSmartTaskAsync()
        {
            return RunSelectedSmartTaskAsync(false);
        }

        private void SelectSmartTaskForExecution()
        {
            // The list's selection wins; without one, the Smart Task already selected is run.
            if (ItemSelected != null)
            {
                SelectedShortcut = ItemSelected;
            }
            if (SelectedShortcut != null)
            {
                // Clears a print skip left over from an earlier run, so every fresh start checks
                // the printer again.
                SelectedShortcut.Destinations.Print.IsSkippedByUser = false;
            }
        }

        private async Task RunSelectedSmartTaskAsync(bool skipPrint)
        {
            Logger?.LogEnter($"Enter RunSelectedSmartTaskAsync skipPrint:{skipPrint}");
            // The skip path does not select again, so the Smart Task and print settings from the
            // interrupted run are kept.
            if (!skipPrint)
            {
                SelectSmartTaskForExecution();
            }
            await CheckErrorsExecuteSelectedSmartTask(CurrentDevice, ShellTitleBar, skipPrint);
            // The run continues only when a Smart Task is selected and the check did not raise the
            // printer validation modal. Other modals the check raises do not stop it here.
            if (SelectedShortcut != null && !ShowPrinterValidationErrorModal)
            {
                // Asks for several files at once, limited to PDF, JPG, JPEG and PNG. Cancelling
                // the picker or picking nothing ends the run with the status left untouched.
                var files = await _fileSystem.CreateFilePicker(SelectedShortcut.Title).PickOpen(true, new List<string> { "pdf", "jpg", "jpeg", "png" }, FilePickerLocation.Default);
                if (files?.Count > 0)
                {
                    JobDone = false;
                    JobError = false;
                    JobInProgress = true;
                    ShowStatus = true;
                    // Kept in a local so the print step prints with the same Smart Task, even if
                    // SelectedShortcut changes while the job runs.
                    var shortcut = SelectedShortcut;
                    await ExecuteShortcutAsync(shortcut, (result, showNotifications) =>
                    {
                        JobInProgress = false;
                        ShowNotifications = showNotifications;
                        JobDone = result;
                        JobError = !result;
                    }, files, printed => PrintFilesAsync(shortcut, files, printed));
                    JobInProgress = false;
                }
            }
            Logger?.LogExit("Exit RunSelectedSmartTaskAsync");
        }

        /// <summary>
        /// Sends the files to the print page with the Smart Task's copies, colour and sides; the page
        /// reports through printed whether they printed when it is left.
        /// </summary>
        private Task PrintFilesAsync(ShortcutViewModel shortcut, List<IHPFile> files, Action<bool> printed)
        {
            // A failed parse leaves 0, and Math.Max raises 0 or a negative value to 1. For
            // example, "abc" gives 1 copy and "3" gives 3 copies.
            int.TryParse(shortcut.Destinations.Print.Copies, out var copies);
            var args = new CustomPrintArgs
            {
                NoOfCopies = (uint)Math.Max(copies, 1),
                Color = shortcut.Destinations.Print.Color == PrintConfigColor.Mono ? "monochrome" : "color",
                Duplex = shortcut.Destinations.Print.Duplex == PrintConfigPrintDuplex.LongEdge ? "two-sided-long-edge"
                    : shortcut.Destinations.Print.Duplex == PrintConfigPrintDuplex.ShortEdge ? "two-sided-short-edge" : "one-sided",
                PrintCallback = printed
            };
            // The print arguments and the files travel as one pair, since navigation takes a
            // single parameter.
            ShellTitleBar.NavigateTo(PageId.FilePicker, new KeyValuePair<CustomPrintArgs, List<IHPFile>>(args, files));
            // Returns as soon as the page opens; the printing outcome arrives later through the
            // callback.
            return Task.CompletedTask;
        }

        private async void PvemSkipPrintClick()
        {
            ShowPrinterValidationErrorModal = false;
            ShowCancelPrintErrorModal = false;
            // Runs again with print skipped, without selecting again, so the same Smart Task
            // continues to its other destinations.
            await RunSelectedSmartTaskAsync(true);
        }

        /// <summary>
        /// Home, to set up the printer.
        /// </summary>
        private void PvemHomeClick()
        {
            ShowPrinterValidationErrorModal = false;
            // The Home button is hidden again so it does not appear on the next validation error
            // unless that check shows it.
            ShowPvemHomeButton = false;
            ShellTitleBar?.NavigateTo(PageId.HomePage, null);
        }

        private void PostPvemCancelClick()
        {
            ShowPrinterValidationErrorModal = false;
            ShowCancelPrintErrorModal = false;
            ShowPvemHomeButton = false;
        }

        private async Task InternalCreateSmartTaskJobAsync(ShortcutViewModel sc, bool printed, Func<SmartTaskJobViewModel, Task> postCreateAction)
        {
            SmartTaskJobViewModel job = null;
            try
            {
                // Resets the timeout to a single default, undoing any longer value set by a
                // repository connect.
                _smartTaskHelper.TenzingServiceTimeout = TimeSpan.FromSeconds(TenzingDefaultTimeout);
                job = await _shortcutsManager.CreateSmartTaskJob(_logonService, sc, printed);
            }
            catch (Exception e)
            {
                Logger?.LogException("InternalCreateSmartTaskJobAsync", e);
            }
            // Runs even when creation threw; the action then receives null and must check for it.
            await postCreateAction(job);
        }

        private async Task<bool> InternalUploadJobPagesAsync(SmartTaskJobViewModel job, List<IHPFile> files)
        {
            try
            {
                // An exception counts as a failed upload, so callers only ever see true or false.
                return await _shortcutsManager.UploadJobPages(_logonService, job, files);
            }
            catch (Exception e)
            {
                Logger?.LogException("InternalUploadJobPagesAsync", e);
                return false;
            }
        }

        /// <summary>
        /// Ends the job; the action learns whether it completed.
        /// </summary>
        private async Task InternalEndSmartTaskJobAsync(SmartTaskJobViewModel job, Func<bool, Task> postEndAction)
        {
            try
            {
                await _shortcutsManager.EndSmartTaskJob(_logonService, job);
            }
            catch (Exception e)
            {
                Logger?.LogException("InternalEndSmartTaskJobAsync", e);
            }
            // Completion is judged by the job's state text matching the name of
            // StateCode.Completed, and this is checked even when ending threw.
            await postEndAction(job.State == StateCode.Completed.ToString());
        }

        private async Task InternalCancelSmartTaskJobAsync(SmartTaskJobViewModel job, Action<bool> postCancelAction)
        {
            try
            {
                await _shortcutsManager.CancelSmartTaskJob(_logonService, job);
            }
            catch (Exception e)
            {
                Logger?.LogException("InternalCancelSmartTaskJobAsync", e);
            }
            // Reports success only when the job's state text equals the name of
            // StateCode.Canceled; unlike ending, the callback is synchronous.
            postCancelAction(job.State == StateCode.Canceled.ToString());
        }

        /// <summary>
        /// Sends the files to one e-mail or repository destination of the selected Smart Task: a
        /// job of that destination alone.
        /// </summary>
        internal async Task<bool> SendToDestinationAsync(DestinationViewModel destinations, ShortcutDestinations destination, List<IHPFile> files)
        {
            // Builds a Smart Task that carries the selected one's title, Uuid, file name and
            // document handling, so the job is sent on its behalf.
            var only = new ShortcutViewModel(this, null)
            {
                Title = SelectedShortcut.Title,
                Uuid = SelectedShortcut.Uuid,
                BaseFileName = SelectedShortcut.BaseFileName,
                DocumentHandling = SelectedShortcut.DocumentHandling,
                Destinations = new DestinationViewModel(destinations, this)
            };
            // Print is always off here, because this job only sends.
            only.Destinations.Print.IsSelected = false;
            only.Destinations.Email.IsSelected = destination.DoSendEmail;
            // For an e-mail destination, every cloud is deselected. For a cloud destination, every
            // other cloud is deselected. For example, with two clouds selected and the first as
            // the destination, only the second is turned off. ToList takes a snapshot first, so
            // deselecting does not change the sequence being looped over.
            foreach (var cloud in only.Destinations.SaveTo.SelectedDestinations.Where(c => destination.DoSendEmail || c != destination.Destination).ToList())
            {
                only.Destinations.SaveTo.SetCloudSelected(cloud, false);
            }
            var sent = false;
            await InternalCreateSmartTaskJobAsync(only, false, async job =>
            {
                // Each step runs only if the previous one succeeded: no job means no upload, and a
                // failed upload means the job is never ended.
                if (job != null && await InternalUploadJobPagesAsync(job, files))
                {
                    // Records in sent whether the job completed; sent stays false whenever an
                    // earlier step failed.
                    await InternalEndSmartTaskJobAsync(job, ended => Task.FromResult(sent = ended));
                }
            });
            if (!sent)
            {
                // Any failure, whether in creation, upload or ending, is recorded on the
                // destination as this one error status.
                destination.Error = SmartTaskConstants.ErrorStatusId.SignedOutOrCredOr500Or404;
            }
            return sent;
        }

        #endregion
    }
}
