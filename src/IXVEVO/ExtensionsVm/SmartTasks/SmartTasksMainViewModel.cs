/*
 * Holds the state behind the smart-task screens: injected services, commands that forward UI
 * actions to handler methods, and bindable flags that decide which panes and modals show. Each
 * command is built on first read of its property and cached in a backing field, so bindings always
 * get the same instance. Async handlers are started without being awaited, so a command returns as
 * soon as its handler yields. The shortcut list and option lists are read straight from the
 * shortcuts manager. Selecting a shortcut copies it into SmartTaskVm and builds the summary
 * strings shown for its print, email and save destinations.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.SmartTasks;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using Newtonsoft.Json;
using HttpStatusCode = System.Net.HttpStatusCode;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public partial class SmartTasksMainViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for SelectedShortcut; assigning through the property also pushes the
        /// shortcut into SmartTaskVm.
        /// </summary>
        private ShortcutViewModel _selectedShortcut;
        /// <summary>
        /// Supplies the Shortcuts collection and every option list below; those properties read
        /// through on each access instead of caching a copy here.
        /// </summary>
        private readonly IShortcutsManager _shortcutsManager;
        private readonly ISmartTaskHelper _smartTaskHelper;
        private readonly IAppSettings _appSettings;
        private readonly IHPSystemUtilities _sysUtils;
        /// <summary>
        /// Source of the localized destination labels that SetSelectedSmartTask puts in front of
        /// the email and save-to summaries.
        /// </summary>
        private readonly HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
        /// <summary>
        /// Not readonly; IsSignedIn reaches it through null-conditional access, so a null service
        /// reads as signed out.
        /// </summary>
        private ILogonService _logonService;
        private readonly IDeviceManager _deviceManager;
        private readonly IConnectionHelper _connectionHelper;
        private readonly IHPFileSystem _fileSystem;
        /// <summary>
        /// Backing list for PrintCopiesList; its setter raises a change notification on every
        /// assignment.
        /// </summary>
        private List<string> _printCopiesList;
        /// <summary>
        /// Command backing fields: each stays null until its property is first read, then holds the
        /// one instance returned from then on.
        /// </summary>
        private BindableCommand _saveShortcutCommand;
        private BindableCommand _deleteShortcutCommand;
        private BindableCommand _refreshShortcutsCommand;
        private BindableCommand _createShortcutCommand;
        private BindableCommand _editShortcutCommand;
        private BindableCommand _pickContactCommand;
        private BindableCommand _sortByCreatedAtAsc;
        private BindableCommand _sortByCreatedAtDesc;
        private BindableCommand _sortByNameAsc;
        private BindableCommand _sortByNameDesc;
        private BindableCommand _getStartedCommand;
        private BindableCommand _alreadyHaveCommand;
        private BindableCommand _skipCommand;
        private BindableCommand _smartTaskExecutionCmd;
        private BindableCommand _smartTaskDeleteBtnClickCmd;
        private BindableCommand _cancelBtnClickCmd;
        private BindableCommand _editDeleteBtnClickCmd;
        private BindableCommand _deleteCancelModalBtnClickCmd;
        private BindableCommand _exitWithoutSavingModalYesClickCmd;
        private BindableCommand _pvemHomeClickCmd;
        private BindableCommand _pvemCancelClickCmd;
        private BindableCommand _pvemSkipPrintClickCmd;
        private BindableCommand _exitWithoutSavingModalNoClickCmd;
        private BindableCommand _errorModalOkCmd;
        private BindableCommand _errorModalCancelCmd;
        private BindableCommand _errorModalRetryCmd;
        private BindableCommand _firstSmartTaskCreationModalOkCmd;
        private BindableCommand _signInModalSignInCmd;
        private BindableCommand _signInModalCancelCmd;
        private BindableCommand _signInErrorModalRetryCmd;
        private BindableCommand _signInErrorModalCancelCmd;
        private BindableCommand _invalidRecipientsModalOkCmd;
        private BindableCommand _emptyEmailRecipientModalOkCmd;
        private BindableCommand _emptyEmailSubjectModalOkCmd;
        private BindableCommand _smartTaskExistsModalOkCmd;
        private BindableCommand _saveModalSmartTaskHomeBtnCmd;
        private BindableCommand _saveModalSmartTaskBackBtnCmd;
        private BindableCommand _saveModalSmartTaskContinueBtnCmd;
        private BindableCommand _saveModalSmartTaskStartBtnCmd;
        private BindableCommand _learnMoreModalCloseCmd;
        private BindableCommand _emptySmartTaskTitleOkCmd;

        /// <summary>
        /// Get-only target that SelectedShortcut refreshes through UpdateFromShortcut whenever a
        /// new non-null shortcut is selected.
        /// </summary>
        public SmartTaskViewModel SmartTaskVm { get; }
        /// <summary>
        /// Expression-bodied, so views always see the manager's current collection instance.
        /// </summary>
        public ObservableCollection<ShortcutViewModel> Shortcuts => _shortcutsManager.Shortcuts;
        public ObservableCollection<CloudDestinationType> Repositories { get; private set; }
        public List<string> PrintColorList => _shortcutsManager.ColorList;
        public List<string> PrintDuplexList => _shortcutsManager.DuplexList;
        public List<string> OcrFileTypeList => _shortcutsManager.OcrFileTypeList;
        public List<string> DefaultFileTypeList => _shortcutsManager.DefaultFileTypeList;
        public List<string> OcrSupportedLanguageList => _shortcutsManager.OcrSupportedLanguageList;

        /// <summary>
        /// The ?? assignment builds the command once. The task from StartSmartTaskAsync is not
        /// awaited, so the command returns at once and any outcome is handled inside that method.
        /// </summary>
        public BindableCommand StartSmartTaskCommand =>
            _smartTaskExecutionCmd ?? (_smartTaskExecutionCmd = new BindableCommand(() =>
            {
                StartSmartTaskAsync().ConfigureAwait(false);
            }));

        /// <summary>
        /// Same fire-and-forget pattern: the refresh runs on after the command returns.
        /// </summary>
        public BindableCommand RefreshShortcutsCommand =>
            _refreshShortcutsCommand ?? (_refreshShortcutsCommand = new BindableCommand(() =>
            {
                RefreshShortcutsAsync().ConfigureAwait(false);
            }));

        /// <summary>
        /// The command does not wait for the save to finish, so any screen or modal changes after
        /// saving must come from SaveSmartTaskHandler itself.
        /// </summary>
        public BindableCommand SaveShortcutCommand =>
            _saveShortcutCommand ?? (_saveShortcutCommand = new BindableCommand(() =>
            {
                SaveSmartTaskHandler().ConfigureAwait(false);
            }));

        /// <summary>
        /// Deletion also runs unawaited; the command only starts it.
        /// </summary>
        public BindableCommand DeleteShortcutCommand =>
            _deleteShortcutCommand ?? (_deleteShortcutCommand = new BindableCommand(() =>
            {
                DeleteSmartTaskAsync().ConfigureAwait(false);
            }));

        /// <summary>
        /// Synchronous, unlike the start, save and delete commands: the create view is set up
        /// before the command returns.
        /// </summary>
        public BindableCommand CreateShortcutCommand =>
            _createShortcutCommand ?? (_createShortcutCommand = new BindableCommand(() =>
            {
                InitializeShortcutForNew();
            }));

        public BindableCommand FirstSmartTaskCreationModalOkCmd =>
            _firstSmartTaskCreationModalOkCmd ?? (_firstSmartTaskCreationModalOkCmd =
                new BindableCommand(() => { PostCreateOkBtnClicked(); }));

        public BindableCommand EditShortcutCommand =>
            _editShortcutCommand ?? (_editShortcutCommand = new BindableCommand(() =>
            {
                InitializeShortcutForEdit();
            }));

        /// <summary>
        /// PickContact is started without awaiting, like the other async handlers.
        /// </summary>
        public BindableCommand PickContactCommand =>
            _pickContactCommand ?? (_pickContactCommand =
                new BindableCommand(() => { PickContact().ConfigureAwait(false); }));

        /// <summary>
        /// The four sort commands differ only in the SortOption and SortOrder pair they pass to
        /// SortSmartTasks, for example CreatedAt with Ascending here.
        /// </summary>
        public BindableCommand SortByCreatedAtAscCommnad =>
            _sortByCreatedAtAsc ?? (_sortByCreatedAtAsc =
                new BindableCommand(() => { SortSmartTasks(SortOption.CreatedAt, SortOrder.Ascending); }));

        public BindableCommand SortByCreatedAtDescCommnad =>
            _sortByCreatedAtDesc ?? (_sortByCreatedAtDesc =
                new BindableCommand(() => { SortSmartTasks(SortOption.CreatedAt, SortOrder.Descending); }));

        public BindableCommand SortByNameAscCommand =>
            _sortByNameAsc ?? (_sortByNameAsc =
                new BindableCommand(() => { SortSmartTasks(SortOption.Name, SortOrder.Ascending); }));

        public BindableCommand SortByNameDescCommand =>
            _sortByNameDesc ?? (_sortByNameDesc =
                new BindableCommand(() => { SortSmartTasks(SortOption.Name, SortOrder.Descending); }));

        /// <summary>
        /// Three welcome commands, one per button of the first-run screen, each calling its own
        /// click handler.
        /// </summary>
        public BindableCommand WelcomeGetStartedCommand =>
            _getStartedCommand ?? (_getStartedCommand = new BindableCommand(() =>
            {
                WelcomeGetStartedClick();
            }));

        public BindableCommand WelcomeAlreadyHaveCommand =>
            _alreadyHaveCommand ?? (_alreadyHaveCommand = new BindableCommand(() =>
            {
                WelcomeAlreadyHaveClicked();
            }));

        public BindableCommand WelcomeSkipCommand =>
            _skipCommand ?? (_skipCommand = new BindableCommand(() =>
            {
                WelcomeSkipClicked();
            }));

        public BindableCommand SmartTaskDeleteBtnClickCmd =>
            _smartTaskDeleteBtnClickCmd ?? (_smartTaskDeleteBtnClickCmd = new BindableCommand(() =>
            {
                SmartTaskDeleteBtnClick();
            }));

        /// <summary>
        /// From here down, each modal button has its own command that calls one handler, so one
        /// button's behaviour can be changed without touching the others.
        /// </summary>
        public BindableCommand CancelBtnClickCmd =>
            _cancelBtnClickCmd ??
            (_cancelBtnClickCmd = new BindableCommand(() => { CancelBtnClick(); }));

        public BindableCommand EditDeleteBtnClickCmd =>
            _editDeleteBtnClickCmd ?? (_editDeleteBtnClickCmd = new BindableCommand(() =>
            {
                EditDeleteBtnClick();
            }));

        public BindableCommand DeleteCancelModalBtnClickCmd =>
            _deleteCancelModalBtnClickCmd ?? (_deleteCancelModalBtnClickCmd = new BindableCommand(() =>
            {
                DeleteCancelModalBtnClick();
            }));

        public BindableCommand ExitWithoutSavingModalYesClickCmd =>
            _exitWithoutSavingModalYesClickCmd ?? (_exitWithoutSavingModalYesClickCmd = new BindableCommand(() =>
            {
                ExitWithoutSavingModal_Yes_Click();
            }));

        public BindableCommand ExitWithoutSavingModalNoClickCmd =>
            _exitWithoutSavingModalNoClickCmd ?? (_exitWithoutSavingModalNoClickCmd = new BindableCommand(() =>
            {
                ExitWithoutSavingModal_No_Click();
            }));

        public BindableCommand PvemHomeClickCmd =>
            _pvemHomeClickCmd ?? (_pvemHomeClickCmd = new BindableCommand(() =>
            {
                PvemHomeClick();
            }));

        public BindableCommand PvemCancelClickCmd =>
            _pvemCancelClickCmd ?? (_pvemCancelClickCmd = new BindableCommand(() =>
            {
                PostPvemCancelClick();
            }));

        public BindableCommand PvemSkipPrintClickCmd =>
            _pvemSkipPrintClickCmd ??
            (_pvemSkipPrintClickCmd = new BindableCommand(() => { PvemSkipPrintClick(); }));

        /// <summary>
        /// The error modal has three separate outcomes (OK, cancel, retry), each with its own
        /// handler.
        /// </summary>
        public BindableCommand ErrorModalOkCmd =>
            _errorModalOkCmd ?? (_errorModalOkCmd = new BindableCommand(() => { PostErrorModalOkClick(); }));

        public BindableCommand ErrorModalCancelCmd =>
            _errorModalCancelCmd ??
            (_errorModalCancelCmd = new BindableCommand(() => { PostErrorModalCancelClick(); }));

        public BindableCommand ErrorModalRetryCmd =>
            _errorModalRetryCmd ?? (_errorModalRetryCmd = new BindableCommand(() =>
            {
                ErrorModalRetryClick();
            }));

        /// <summary>
        /// The sign-in modal and the sign-in error modal each have their own pair of commands.
        /// </summary>
        public BindableCommand SignInModalSignInCmd =>
            _signInModalSignInCmd ??
            (_signInModalSignInCmd = new BindableCommand(() => { PostSignInModalSignInClick(); }));

        public BindableCommand SignInModalCancelCmd =>
            _signInModalCancelCmd ??
            (_signInModalCancelCmd = new BindableCommand(() => { PostSignInModalCancelClick(); }));

        public BindableCommand SignInErrorModalRetryCmd =>
            _signInErrorModalRetryCmd ?? (_signInErrorModalRetryCmd = new BindableCommand(() =>
            {
                PostSignInErrorModalRetryClick();
            }));

        public BindableCommand SignInErrorModalCancelCmd =>
            _signInErrorModalCancelCmd ?? (_signInErrorModalCancelCmd = new BindableCommand(() =>
            {
                PostSignInErrorModalCancelClick();
            }));

        public BindableCommand InvalidRecipientsModalOkCmd =>
            _invalidRecipientsModalOkCmd ?? (_invalidRecipientsModalOkCmd = new BindableCommand(() =>
            {
                InvalidRecipientsModalOkClick();
            }));

        public BindableCommand EmptyEmailRecipientModalOkCmd =>
            _emptyEmailRecipientModalOkCmd ?? (_emptyEmailRecipientModalOkCmd = new BindableCommand(() =>
            {
                EmptyEmailRecipientModalOkClick();
            }));

        public BindableCommand EmptyEmailSubjectModalOkCmd =>
            _emptyEmailSubjectModalOkCmd ?? (_emptyEmailSubjectModalOkCmd = new BindableCommand(() =>
            {
                EmptyEmailSubjectModalOkClick();
            }));

        public BindableCommand SmartTaskExistsModalOkCmd =>
            _smartTaskExistsModalOkCmd ?? (_smartTaskExistsModalOkCmd = new BindableCommand(() =>
            {
                SmartTaskExistsModalOkClick();
            }));

        public BindableCommand SaveModalSmartTaskHomeBtnCmd =>
            _saveModalSmartTaskHomeBtnCmd ?? (_saveModalSmartTaskHomeBtnCmd = new BindableCommand(() =>
            {
                PostBackToSmartAppHomeBtnClicked();
            }));

        public BindableCommand SaveModalSmartTaskBackBtnCmd =>
            _saveModalSmartTaskBackBtnCmd ?? (_saveModalSmartTaskBackBtnCmd = new BindableCommand(() =>
            {
                PostBackToSmartTaskBtnClicked();
            }));

        public BindableCommand SaveModalSmartTaskContinueBtnCmd =>
            _saveModalSmartTaskContinueBtnCmd ?? (_saveModalSmartTaskContinueBtnCmd = new BindableCommand(() =>
            {
                 PostContinueBtnClicked();
            }));

        public BindableCommand SaveModalSmartTaskStartBtnCmd =>
            _saveModalSmartTaskStartBtnCmd ?? (_saveModalSmartTaskStartBtnCmd = new BindableCommand(() =>
            {
                 // The only save-modal action that starts an async handler; it is not awaited.
                 PostStartSmartTaskBtnClicked().ConfigureAwait(false);
            }));

        public BindableCommand LearnMoreModalCloseBtnCmd =>
            _learnMoreModalCloseCmd ?? (_learnMoreModalCloseCmd = new BindableCommand(() =>
            {
                 PostLearnMoreCloseBtnClicked();
            }));

        public BindableCommand EmptySmartTaskTitleOkCmd =>
            _emptySmartTaskTitleOkCmd ?? (_emptySmartTaskTitleOkCmd = new BindableCommand(() =>
            {
                EmptySmartTaskTitleOkClick();
            }));

        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged,
        /// unlike the setters built on a guarded SetProperty.
        /// </summary>
        public bool UseServiceDiscovery
        {
            get => _useServiceDiscovery;
            set
            {
                _useServiceDiscovery = value;
                OnPropertyChanged(nameof(UseServiceDiscovery));
            }
        }

        public bool UseCachedServiceDiscovery
        {
            get => _useCachedServiceDiscovery;
            set
            {
                _useCachedServiceDiscovery = value;
                OnPropertyChanged(nameof(UseCachedServiceDiscovery));
            }
        }

        public bool IsServiceDiscoveryFailed
        {
            get => _isServiceDiscoveryFailed;
            set
            {
                _isServiceDiscoveryFailed = value;
                OnPropertyChanged(nameof(IsServiceDiscoveryFailed));
            }
        }

        public bool UseMosaic
        {
            get => _useMosaic;
            set
            {
                _useMosaic = value;
                OnPropertyChanged(nameof(UseMosaic));
            }
        }

        /// <summary>
        /// Set through SetProperty; the modal flags below call it with null-conditional access, so
        /// they work before a title bar is assigned.
        /// </summary>
        public IShellTitleBar ShellTitleBar
        {
            get => _shellTitleBar;
            set => SetProperty(ref _shellTitleBar, value);
        }

        public ILogHelper Logger { get; }

        /// <summary>
        /// The inequality check skips SetProperty when the same device is assigned again.
        /// </summary>
        public DeviceDataContract CurrentDevice
        {
            get => _currentDevice;
            set
            {
                if (_currentDevice != value)
                {
                    SetProperty(ref _currentDevice, value);
                }
            }
        }

        public List<string> PrintCopiesList
        {
            get => _printCopiesList;
            set
            {
                _printCopiesList = value;
                OnPropertyChanged(nameof(PrintCopiesList));
            }
        }
        public bool IsContinueClicked
        {
            get => _isContinueClicked;
            set
            {
                _isContinueClicked = value;
                OnPropertyChanged(nameof(IsContinueClicked));
            }
        }
        /// <summary>
        /// Selecting a different non-null shortcut copies it into SmartTaskVm. Assigning null
        /// clears the selection but leaves SmartTaskVm holding the last shortcut's values.
        /// </summary>
        public ShortcutViewModel SelectedShortcut
        {
            get => _selectedShortcut;
            set
            {
                if (_selectedShortcut != value)
                {
                    SetProperty(ref _selectedShortcut, value);
                    if (_selectedShortcut != null)
                    {
                        SmartTaskVm.UpdateFromShortcut(_selectedShortcut);
                    }
                }
            }
        }

        private string _userName;

        public string UserName
        {
            get => _userName;
            set
            {
                if (_userName != value)
                {
                    SetProperty(ref _userName, value);
                }
            }
        }

        /// <summary>
        /// Computed on each read. Nothing here raises a change notification for it, so a view only
        /// refreshes it when IsSignedIn's state is announced elsewhere.
        /// </summary>
        public bool IsNotSignedIn => !IsSignedIn;

        /// <summary>
        /// Reading this getter has a side effect and can raise a UserName change notification.
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                // When there is no access code, UserName is replaced with the logon service's
                // email address, or null if the service itself is null.
                if (string.IsNullOrEmpty(_logonService?.AccessCode))
                {
                    UserName = _logonService?.EmailAddress;
                }
                // True only when the access code is non-empty. A null service gives a null code
                // and so false.
                return !string.IsNullOrEmpty(_logonService?.AccessCode);
            }
        }

        private bool _isSynced;
        private bool _getStarted;

        /// <summary>
        /// While IsBusy is true the new value is discarded. When not busy and the value changes, it
        /// is stored and ProcessSyncing runs with the new state.
        /// </summary>
        public bool IsSynced
        {
            get => _isSynced;
            set
            {
                if (!IsBusy)
                {
                    if (_isSynced != value)
                    {
                        SetProperty(ref _isSynced, value);
                        ProcessSyncing(_isSynced);
                    }
                }
                // Always raised, so a bound toggle the user flipped while busy snaps back to the
                // stored value.
                OnPropertyChanged(nameof(IsSynced));
            }
        }

        private bool _isSyncSupported;

        public bool IsSyncSupported
        {
            get => _isSyncSupported;
            set
            {
                if (_isSyncSupported != value)
                {
                    SetProperty(ref _isSyncSupported, value);
                }
            }
        }

        private bool _isSyncDisabled;

        public bool IsSyncDisabled
        {
            get => _isSyncDisabled;
            set
            {
                if (_isSyncDisabled != value)
                {
                    SetProperty(ref _isSyncDisabled, value);
                }

            }

        }

        /// <summary>
        /// Visibility flags for the screens and modals; each is exposed through a property that
        /// views bind to.
        /// </summary>
        private bool _showCreateEditView;
        private bool _showMyShortcutsView;
        private bool _showDeleteShortcutModal;
        private bool _showCreateShortcutSuccess;
        private bool _showEmptyShortcuts;
        private bool _showSavedShortcutModal;
        private bool _showWelcomeModal;
        private bool _showLearnMoreModal;
        private bool _showShortcutSummary;
        private bool _showExitWithoutSavingModal;
        private bool _showSignInModal;
        private bool _showErrorUnrecoverableModal;
        private bool _showErrorRecoverableModal;
        private string _errorTitleText;
        private string _errorBodyText;
        /// <summary>
        /// Two separate retry counters, so general errors and internet errors can run out of
        /// retries independently.
        /// </summary>
        private int _errorRetriesLeft;
        private int _errorInternetRetriesLeft;
        private bool _isPrintPaneVisible;
        private bool _isEmailPaneVisible;
        private bool _isSaveToPaneVisible;
        private bool _isEditMode;
        private bool _showShortcutExistsModal;
        private bool _loginCancelled;
        private bool _editCreateCancelled;
        private bool _signInErrorModal;
        private bool _showTimeCheckError;

        /// <summary>
        /// Evaluated with Any() on each read; a change to the collection raises no notification for
        /// this property.
        /// </summary>
        public bool IsShortcutExists => Shortcuts.Any();

        public bool IsPrintPaneVisible
        {
            get => _isPrintPaneVisible;
            set
            {
                if (_isPrintPaneVisible != value)
                {
                    SetProperty(ref _isPrintPaneVisible, value);
                }
            }
        }

        public bool IsEmailPaneVisible
        {
            get => _isEmailPaneVisible;
            set
            {
                if (_isEmailPaneVisible != value)
                {
                    SetProperty(ref _isEmailPaneVisible, value);
                }
            }
        }

        public bool IsSaveToPaneVisible
        {
            get => _isSaveToPaneVisible;
            set
            {
                if (_isSaveToPaneVisible != value)
                {
                    SetProperty(ref _isSaveToPaneVisible, value);
                }
            }
        }

        public bool ShowShortcutExistsModal
        {
            get => _showShortcutExistsModal;
            set
            {
                // SetProperty returns true only on a real change. Only then is title-bar
                // navigation recomputed from IgnoreBackEvents(), so opening or closing this modal
                // updates back-navigation.
                if (SetProperty(ref _showShortcutExistsModal, value))
                {
                    ShellTitleBar?.DisableNavigation(IgnoreBackEvents());
                }
            }
        }

        /// <summary>
        /// Selects a shortcut and builds its summary text; a null item instead hides the summary
        /// and disables Start.
        /// </summary>
        public void SetSelectedSmartTask(ShortcutViewModel item)
        {
            if (item != null)
            {
                // Clearing ItemSelected first makes the next assignment a change even when the
                // same item is picked again, so a setter that skips equal values still fires.
                ItemSelected = null;
                // After this assignment SelectedShortcut is item, so the summary strings below are
                // written onto the selected shortcut itself.
                SelectedShortcut = item;
                ItemSelected = item;

                EnableStartBtn = true;
                SmartTaskSummaryRequired = true;
                ShowShortcutSummary = true;

                if (item.Destinations.Print.IsSelected)
                {
                    SelectedShortcut.PrintString = BuildShortcutPrintString(item);
                }

                if (item.Destinations.Email.IsSelected)
                {
                    // Indexes Recipients[0] directly, so a selected email destination needs at
                    // least one recipient; an empty list throws ArgumentOutOfRangeException.
                    SelectedShortcut.EmailString =
                        _resourceInstance.GetString("DestinationList_Email") + ": " + item.Destinations.Email.Recipients[0];
                    if (item.Destinations.Email.Recipients.Count > 1)
                    {
                        // Appends each remaining recipient after ", ". For example, recipients a@x
                        // and b@y give the Email label, ": a@x" and then ", b@y".
                        for (int i = 1; i < item.Destinations.Email.Recipients.Count; i++)
                        {
                            SelectedShortcut.EmailString += ", " + item.Destinations.Email.Recipients[i];
                        }
                    }
                }

                if (item.Destinations.SaveTo.IsSelected)
                {
                    // One line for all save-to targets: the label, ": ", and the display names
                    // joined with ", ".
                    SelectedShortcut.SaveToString = _resourceInstance.GetString("DestinationList_SaveTo") + ": " + string.Join(", ", item.Destinations.SaveTo.SelectedDestinationsForDisplay);
                }
            }
            else
            {
                // SelectedShortcut and ItemSelected keep their previous values; only the Start
                // button and the summary view are turned off.
                EnableStartBtn = false;
                ShowShortcutSummary = false;
            }
        }

        public bool ShowSignInErrorModal
        {
            get => _signInErrorModal;
            set
            {
                // Same pattern as the shortcut-exists modal: title-bar navigation is recomputed
                // only when the flag really changes.
                if (SetProperty(ref _signInErrorModal, value))
                {
                    ShellTitleBar?.DisableNavigation(IgnoreBackEvents());
                }
            }
        }

        /// <summary>
        /// Guarded setter: assigning the current value raises no notification.
        /// </summary>
        public bool LoginCancelled
        {
            get => _loginCancelled;
            set
            {
                if (_loginCancelled != value)
                {
                    SetProperty(ref _loginCancelled, value);
                }
            }
        }

        public bool EditCreateCancelled
        {
            get => _editCreateCancelled;
            set
            {
                if (_editCreateCancelled != value)
                {
                    SetProperty(ref _editCreateCancelled, value);
                }
            }
        }

        /// <summary>
        /// Guarded like the other flags here, so setting the same value twice notifies once.
        /// </summary>
        public bool ShowTimeCheckError
        {
            get => _showTimeCheckError;
            set
            {
                if (_showTimeCheckError != value)
                {
                    SetProperty(ref _showTimeCheckError, value);
                }
            }
        }

        private DeviceDataContract _currentDevice;
        private bool _showSavedShortcutModalExt;
        private bool _notFirstTimeUser;

        private bool _showInvalidRecipientsModal;
        private bool _showPrinterValidationErrorModal;
        private bool _showCancelPrintErrorModal;
        private bool _showSmartTasksScan_3M;
        private bool _isBusy;
        private bool _isExecutedFromSmartTaskPage;

        private string _pvemErrorText;
        private string _pvemErrorTitle;
        private bool _showPvemSkipButton;
        private bool _showPvemHomeButton;

        private bool _showEmptyEmailSubjectValidationModal;
        private bool _showEmptyRecipientsModal;
        private bool _showStatus;
        private bool _showNotifications;

        /// <summary>
        /// Job progress flags, each stored separately rather than as one state value.
        /// </summary>
        private bool _jobDone;
        private bool _jobError;
        private bool _jobInProgress;
        private bool _showTextSplash;
        private bool _emailDestinationClicked;
        private bool _enableDoneBtn;

        /// <summary>
        /// Backing field for the separately selected list item, which SetSelectedSmartTask clears
        /// and then sets again.
        /// </summary>
        private ShortcutViewModel _selectedItem;
        private string _smartTaskRecipients;
        private bool _enableStartBtn;
        private IShellTitleBar _shellTitleBar;
        private bool _showEmptySmartTaskTitleModal;
        private bool _emptyRecipient;
        private bool _isContinueClicked;

        /// <summary>
        /// Error flags, each recording a different stage where a failure happened: sign-in, service
        /// discovery, cloud connect or shortcut refresh.
        /// </summary>
        private bool _networkErrorDuringSignIn;
        private bool _useCachedServiceDiscovery;
        private bool _isServiceDiscoveryFailed;
        private bool shortcutRefreshed;
        private bool _signInErrorDuringCloudConnect;
        private bool _isErrorDuringShortcutRefresh;
    }
}
