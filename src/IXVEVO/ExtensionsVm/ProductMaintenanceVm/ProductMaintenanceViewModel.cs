/*
 * Drives the product maintenance page. It checks which maintenance operations the selected printer
 * supports and shows the matching buttons. It then runs alignment, calibration or cleaning through
 * a maintenance helper that is built with this view model. Initialize must run first to take the
 * selected device and reset the view. ConnectDevice then verifies the connection and decides
 * feature support, and AlignCommand and CleanCommand start a helper later. The public Display and
 * Hide methods raise and clear the dialogs on the UI thread and lock or unlock title bar
 * navigation. The dialog button handlers move the helper on by writing its CurrentState, chosen
 * from CurrentMaintenanceType and the helper's current or previous state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.CoreVm.Converters;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
    /// <summary>
    /// Holds one maintenance session at a time. _maintenanceHelper, CurrentMaintenanceType and the
    /// Show flags together describe which operation runs and which dialog is up, so the handlers
    /// below assume they are kept in step. Most properties raise change notification through
    /// SetProperty so the view can bind to them. CalibrationSupported, LaserCleaningSupported,
    /// ManualPatterns, CurrentDevice and IsBusy have plain setters.
    /// </summary>
    public class ProductMaintenanceViewModel : BindableBase, IProductMaintenanceViewModel
    {
        /// <summary>
        /// Backing store for the manual alignment rows the view binds to. Initialize swaps in a new
        /// empty collection for each session. CopyManualPatterns refills it in ManualPatterns order
        /// so that rows can be matched by index.
        /// </summary>
        private ObservableCollection<RowPatternsItem> _allRowsSource = new ObservableCollection<RowPatternsItem>();
        private readonly IDeviceManager _currentDeviceManager;
        private readonly IResourceInstance _resourceInstance;
        private readonly ILogHelper _logger;
        private IShellTitleBar _shellTitleBar;
        private string _infoMessageTitle;
        private string _infoMessageBody;
        private string _cancelText;
        private string _retryText;
        private string _closeText;
        private string _errorCloseButtonText;
        private string _errorMessage;
        private string _errorTitle;
        private string _cleanLevelTitleText;
        private string _cleanLevelText1;
        private string _cleanLevelText2;
        private string _cleanLevelButtonLevelText;
        private string _cleanLevelButtonDoneText;
        private string _semiAutoLevelTitleText;
        private string _semiAutoLevelText1;
        private string _semiAutoLevelText2;
        private string _semiAutoLevelButtonLevelText;
        private string _semiAutoLevelButtonNextOrExitText;
        private string _semiAutoStepText;
        private Uri _semiAutoImageUri;
        private string _manualAlignmentTitleText;
        private string _manualAlignmentText;
        private string _manualAlignmentText1;
        private string _manualAlignmentText2;
        private string _manualAlignmentExitText;
        private string _manualAlignmentDoneText;
        private string _alignButtonTitleText;
        private string _alignButtonTitleBody;
        private string _penCleaningButtonTitleText;
        private string _penCleaningButtonBodyText;
        private string _maintenanceNotSupportedText;
        private Uri _manualAlignmentImageUri;
        private string _scanErrorTitleText;
        private string _scanErrorBodyText;
        private string _scanErrorBackButtonText;
        private bool _waitingForData;
        private bool _showProgress;
        private bool _showErrorDialog;
        private bool _showInfoDialog;
        private bool _showCleanLevelDialog;
        private bool _showSemiAutoLevelDialog;
        private bool _showScanErrorDialog;
        private bool _showManualAlignmentChoicesDialog;
        private bool _showCancelButton;
        private bool _showCloseButton;
        private bool _showPenCleaningButton;
        private bool _showAlignmentButton;
        private bool _showErrorCancelButton;
        private bool _showErrorRetryButton;
        private bool _showErrorCloseButton;
        private bool _showMaintenanceOperationsNotSupported;
        private bool _penCleaningSupported;
        private bool _penAlignmentSupported;
        private bool _calibrationSupported;
        private bool _laserCleaningSupported;
        /// <summary>
        /// Cached result of the device's internal print capabilities. Initialize clears it so that
        /// each session asks the device again. CheckCalibrationSupport fetches it, and
        /// CheckPenCleaningSupport reuses it, fetching again only if it is still null.
        /// </summary>
        private List<InternalPrintPageType> _internalPrintCapabilitiesList;
        /// <summary>
        /// Pattern rows that the manual alignment flow works with. CopyManualPatterns turns them
        /// into AllRowsSource items, and AllManualPatternsSelected writes the user's choices back
        /// into them by index.
        /// </summary>
        private List<RowPatterns> _manualPatterns;
        private readonly IDeviceStatus _status;
        private readonly IInternalPrintService _intPrintServiceProvider;
        /// <summary>
        /// Selects the branch taken by every dialog handler and by the progress and finished texts.
        /// Undefined makes those switches change nothing.
        /// </summary>
        private MaintenanceType _currentMaintenanceType;
        /// <summary>
        /// Helper of the running operation. It is replaced each time alignment, calibration or
        /// cleaning starts, and this class never sets it back to null, so the handlers act on the
        /// last helper built. Until the first one exists, every handler that reads it returns
        /// early.
        /// </summary>
        private IMaintenanceHelper _maintenanceHelper;
        /// <summary>
        /// Set when the device was found offline. The next Close on the error dialog then navigates
        /// back instead of passing the click to the helper, and clears the flag.
        /// </summary>
        private bool _performGoBack;
        /// <summary>
        /// Mode reported by the device in CheckPenAlignmentSupport. PerformPenAlignment chooses the
        /// Auto, SemiAuto or Manual helper from it.
        /// </summary>
        private PenAlignmentMode _alignmentMode = PenAlignmentMode.NotSupported;
        /// <summary>
        /// Resources of the device status module. GetErrorString looks up its error title keys
        /// here, not in the maintenance resources.
        /// </summary>
        private readonly IResourceInstance _statusResourceInstance;
        /// <summary>
        /// Built with a null argument in the constructor. It is used only through
        /// GetStatusHelperLibraryString(IDeviceStatus) to turn a device status into display text.
        /// </summary>
        private readonly StatusHelper _statusHelper;
        private readonly IConnectionHelper _connectionHelper;
        private BindableCommand _alignCommand;
        private BindableCommand _cleanCommand;
        private BindableCommand _infoDialogCancelCommand;
        private BindableCommand _infoDialogCloseCommand;
        private BindableCommand _errorDialogCancelCommand;
        private BindableCommand _errorDialogCloseCommand;
        private BindableCommand _errorDialogRetryCommand;
        private BindableCommand _cleanLevelDialogLevelCommand;
        private BindableCommand _cleanLevelDialogDoneCommand;
        private BindableCommand _semiAutoLevelDialogLevelCommand;
        private BindableCommand _semiAutoLevelDialogNexOrExitCommand;
        private BindableCommand _semiAutoLevelDialogBackCommand;
        private BindableCommand _manualAlignmentChoicesDialogDoneCommand;
        private BindableCommand _manualAlignmentChoicesDialogExitCommand;
        private BindableCommand _scanErrorDialogBackCommand;

        /// <summary>
        /// Validates connectionHelper, logger and deviceManager before any of them is used. status
        /// is checked last, after the internal print service has been read from the device manager,
        /// but a null still throws before the object can be used. Both resource instances come from
        /// the registered resource modules and are fetched only here.
        /// </summary>
        public ProductMaintenanceViewModel(IDeviceManager deviceManager, IDeviceStatus status, IConnectionHelper connectionHelper, ILogHelper logger) : base(PageId.ProductMaintenance, PageId.PrinterInfoMaster)
		{
			if(connectionHelper == null)
			{
				throw new ArgumentNullException(nameof(connectionHelper));
			}

			if(logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _currentDeviceManager = deviceManager;
            this._connectionHelper = connectionHelper;
            this._logger = logger;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.ProductMaintenance);
            _statusResourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.DeviceStatus);
            _statusHelper = new StatusHelper(null);
            _intPrintServiceProvider = _currentDeviceManager.InternalPrintService;
			if (status == null)
			{
				throw new ArgumentNullException(nameof(status));
			}
            _status = status;
        }

        //----------Properties-----------Start

        //******Properties that appear for every dialog

        // Whether or not this view should be in a "waiting" state (where it shows a spinner and a "please wait" message)
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        /// <summary>
        /// The device that was clicked to flow into this maintenance screen
        /// </summary>
        public SmartAppDeviceDataContract CurrentDevice { get; private set; } = null;
        #region Informative Dialog and error properties (Alert Base properties) for everything except error dialogs
        /// <summary>
        /// The title of the information message dialog
        /// </summary>
        public string InfoMessageTitle
        {
            get { return _infoMessageTitle; }
            set { SetProperty(ref _infoMessageTitle, value); }
        }

        /// <summary>
        /// The message of the information message dialog
        /// </summary>
        public string InfoMessageBody
        {
            get { return _infoMessageBody; }
            set { SetProperty(ref _infoMessageBody, value); }
        }

        /// <summary>
        /// Label of the Cancel button
        /// </summary>
        public string CancelText
        {
            get { return _cancelText; }
            set { SetProperty(ref _cancelText, value); }
        }

        /// <summary>
        /// Label of the Retry button
        /// </summary>
        public string RetryText
        {
            get { return _retryText; }
            set { SetProperty(ref _retryText, value); }
        }
        /// <summary>
        /// Whether or not the Cancel button is visible
        /// </summary>
        public bool ShowCancelButton
        {
            get { return _showCancelButton; }
            set { SetProperty(ref _showCancelButton, value); }
        }

        /// <summary>
        /// Whether or not the Retry button is visible
        /// </summary>
        public bool ShowErrorRetryButton
        {
            get { return _showErrorRetryButton; }
            set { SetProperty(ref _showErrorRetryButton, value); }
        }

        /// <summary>
        /// Whether or not the Close button is visible
        /// </summary>
        public bool ShowErrorCloseButton
        {
            get { return _showErrorCloseButton; }
            set { SetProperty(ref _showErrorCloseButton, value); }
        }
        /// <summary>
        /// Label of the Close button
        /// </summary>
        public string CloseText
        {
            get { return _closeText; }
            set { SetProperty(ref _closeText, value); }
        }

        /// <summary>
        /// Whether or not the Close button is visible
        /// </summary>
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set { SetProperty(ref _showCloseButton, value); }
        }
        /// <summary>
        /// Whether or not the progress bar is visible
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty(ref _showProgress, value); }
        }
        #endregion

        #region Main view properties
        /// <summary>
        /// Whether or not the cleaning button should be displayed
        /// </summary>
        public bool ShowPenCleaningButton
        {
            get { return _showPenCleaningButton; }
            set { SetProperty(ref _showPenCleaningButton, value); }
        }

        /// <summary>
        /// Whether or not the alignment or calibration button should be displayed
        /// </summary>
        public bool ShowAlignmentButton
        {
            get { return _showAlignmentButton; }
            set { SetProperty(ref _showAlignmentButton, value); }
        }
        #endregion

        #region Dialogs display properties

        /// <summary>
        /// Whether or not to show a generic information diaog
        /// </summary>
        public bool ShowInfoDialog
        {
            get { return _showInfoDialog; }
            set
            {
                if (_showInfoDialog != value)
                {
                    _showInfoDialog = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Whether or not to show a generic error dialog
        /// </summary>
        public bool ShowErrorDialog
        {
            get { return _showErrorDialog; }
            set { SetProperty(ref _showErrorDialog, value); }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }
        public string ErrorTitle
        {
            get { return _errorTitle; }
            set { SetProperty(ref _errorTitle, value); }
        }

        /// <summary>
        /// Whether or not to show the scan error dialog
        /// </summary>
        public bool ShowScanErrorDialog
        {
            get { return _showScanErrorDialog; }
            set { SetProperty(ref _showScanErrorDialog, value); }
        }

        public string ScanErrorTitleText
        {
            get { return _scanErrorTitleText; }
            set { SetProperty(ref _scanErrorTitleText, value); }
        }
        public string ScanErrorBodyText
        {
            get { return _scanErrorBodyText; }
            set { SetProperty(ref _scanErrorBodyText, value); }
        }
        public string ScanErrorBackButtonText
        {
            get { return _scanErrorBackButtonText; }
            set { SetProperty(ref _scanErrorBackButtonText, value); }
        }



        /// <summary>
        /// Whether or not to show the  dialog for cleaning levels
        /// </summary>
        public bool ShowCleanLevelDialog
        {
            get { return _showCleanLevelDialog; }
            set { SetProperty(ref _showCleanLevelDialog, value); }
        }

        public string CleanLevelTitleText
        {
            get { return _cleanLevelTitleText; }
            set { SetProperty(ref _cleanLevelTitleText, value); }
        }
        public string CleanLevelText1
        {
            get { return _cleanLevelText1; }
            set { SetProperty(ref _cleanLevelText1, value); }
        }
        public string CleanLevelText2
        {
            get { return _cleanLevelText2; }
            set { SetProperty(ref _cleanLevelText2, value); }
        }
        public string CleanLevelButtonLevelText
        {
            get { return _cleanLevelButtonLevelText; }
            set { SetProperty(ref _cleanLevelButtonLevelText, value); }
        }

        public string CleanLevelButtonDoneText
        {
            get { return _cleanLevelButtonDoneText; }
            set { SetProperty(ref _cleanLevelButtonDoneText, value); }
        }
        /// <summary>
        /// Whether or not to show the  dialog for semi auto printhead alignment
        /// </summary>
        public bool ShowSemiAutoLevelDialog
        {
            get { return _showSemiAutoLevelDialog; }
            set { SetProperty(ref _showSemiAutoLevelDialog, value); }
        }

        public string SemiAutoLevelTitleText
        {
            get { return _semiAutoLevelTitleText; }
            set { SetProperty(ref _semiAutoLevelTitleText, value); }
        }

        /// <summary>
        /// Whether or not to show the manual alignment choices dialog
        /// </summary>
        public bool ShowManualAlignmentChoicesDialog
        {
            get { return _showManualAlignmentChoicesDialog; }
            set { SetProperty(ref _showManualAlignmentChoicesDialog, value); }
        }
        public string ManualAlignmentTitleText
        {
            get { return _manualAlignmentTitleText; }
            set { SetProperty(ref _manualAlignmentTitleText, value); }
        }
        public string ManualAlignmentExitText
        {
            get { return _manualAlignmentExitText; }
            set { SetProperty(ref _manualAlignmentExitText, value); }
        }
        public string ManualAlignmentDoneText
        {
            get { return _manualAlignmentDoneText; }
            set { SetProperty(ref _manualAlignmentDoneText, value); }
        }
        /// <summary>
        /// Collection of all the manual printhead alignment choices that need to be made by user
        /// </summary>
        public ObservableCollection<RowPatternsItem> AllRowsSource
        {
            get { return _allRowsSource; }
            set { SetProperty(ref _allRowsSource, value); }
        }

        public string SemiAutoLevelText1
        {
            get { return _semiAutoLevelText1; }
            set { SetProperty(ref _semiAutoLevelText1, value); }
        }
        public string SemiAutoLevelText2
        {
            get { return _semiAutoLevelText2; }
            set { SetProperty(ref _semiAutoLevelText2, value); }
        }
        public string SemiAutoLevelButtonLevelText
        {
            get { return _semiAutoLevelButtonLevelText; }
            set { SetProperty(ref _semiAutoLevelButtonLevelText, value); }
        }

        public string SemiAutoLevelButtonNextOrExitText
        {
            get { return _semiAutoLevelButtonNextOrExitText; }
            set { SetProperty(ref _semiAutoLevelButtonNextOrExitText, value); }
        }
        public string SemiAutoStepText
        {
            get { return _semiAutoStepText; }
            set { SetProperty(ref _semiAutoStepText, value); }
        }
        public Uri SemiAutoImageUri
        {
            get { return _semiAutoImageUri; }
            set { SetProperty(ref _semiAutoImageUri, value); }
        }

        public string ManualAlignmentText
        {
            get { return _manualAlignmentText; }
            set { SetProperty(ref _manualAlignmentText, value); }
        }
        public string ManualAlignmentText1
        {
            get { return _manualAlignmentText1; }
            set { SetProperty(ref _manualAlignmentText1, value); }
        }
        public string ManualAlignmentText2
        {
            get { return _manualAlignmentText2; }
            set { SetProperty(ref _manualAlignmentText2, value); }
        }
        public Uri ManualAlignmentImageUri
        {
            get { return _manualAlignmentImageUri; }
            set { SetProperty(ref _manualAlignmentImageUri, value); }
        }

        public string ErrorCloseButtonText
        {
            get { return _errorCloseButtonText; }
            set { SetProperty(ref _errorCloseButtonText, value); }
        }

        public bool ShowErrorCancelButton
        {
            get { return _showErrorCancelButton; }
            set { SetProperty(ref _showErrorCancelButton, value); }
        }

        /// <summary>
        /// Whether or not the message to display to user that some operations are not supported in the current device should be displayed.
        /// </summary>
        public bool ShowMaintenanceOperationsNotSupported
        {
            get { return _showMaintenanceOperationsNotSupported; }
            set
            {
                SetProperty(ref _showMaintenanceOperationsNotSupported, value);
                // ShowMaintenanceOperationsSupported is computed from this field, so its change is
                // raised by hand after the field is set. This keeps bindings to either property
                // consistent.
                RaisePropertyChanged(() => ShowMaintenanceOperationsSupported);
            }
        }

        public bool ShowMaintenanceOperationsSupported => !_showMaintenanceOperationsNotSupported;
        #endregion
        #region general parameter properties
        /// <summary>
        /// Set by PerformCleaning, PerformPenAlignment and PerformCalibration just before the
        /// helper runs. Initialize and PerformAlignmentOrCalibration reset it to Undefined.
        /// </summary>
        public MaintenanceType CurrentMaintenanceType
        {
            get { return _currentMaintenanceType; }
            set { SetProperty(ref _currentMaintenanceType, value); }
        }

        public bool PenAlignmentSupported
        {
            get { return _penAlignmentSupported; }
            set { SetProperty(ref _penAlignmentSupported, value); }
        }

        /// <summary>
        /// Unlike most properties here, the setter raises no change notification.
        /// CheckCalibrationSupport writes the field directly and CheckPenCleaningSupport reads this
        /// property, so the calibration check must run first.
        /// </summary>
        public bool CalibrationSupported
        {
            get { return _calibrationSupported; }
            set { _calibrationSupported = value; }
        }

        public bool PenCleaningSupported
        {
            get { return _penCleaningSupported; }
            set
            {
                if (_penCleaningSupported != value)
                {
                    SetProperty(ref _penCleaningSupported, value);
                }
            }
        }

        /// <summary>
        /// Written through its field by CheckPenCleaningSupport, with no change notification.
        /// CheckDeviceFeaturesSupport and InitializeStrings read it.
        /// </summary>
        public bool LaserCleaningSupported
        {
            get { return _laserCleaningSupported; }

            set { _laserCleaningSupported = value; }
        }
        /// <summary>
        /// Plain setter with no change notification. Within this class the list is read by
        /// CopyManualPatterns and AllManualPatternsSelected, which both check it for null.
        /// </summary>
        public List<RowPatterns> ManualPatterns
        {
            get { return _manualPatterns; }
            set { _manualPatterns = value; }
        }
        #endregion
        
        #region main view parameter properties
        public string AlignButtonTitleText
        {
            get { return _alignButtonTitleText; }
            set { SetProperty(ref _alignButtonTitleText, value); }
        }
        public string AlignButtonTitleBody
        {
            get { return _alignButtonTitleBody; }
            set { SetProperty(ref _alignButtonTitleBody, value); }
        }

        public string PenCleaningButtonTitleText
        {
            get { return _penCleaningButtonTitleText; }
            set { SetProperty(ref _penCleaningButtonTitleText, value); }
        }
        public string PenCleaningButtonBodyText
        {
            get { return _penCleaningButtonBodyText; }
            set { SetProperty(ref _penCleaningButtonBodyText, value); }
        }


        public string MaintenanceNotSupportedText
        {
            get { return _maintenanceNotSupportedText; }
            set { SetProperty(ref _maintenanceNotSupportedText, value); }
        }
        
        /// <summary>
        /// True if maintenance operation is running, false otherwise
        /// </summary>
        public bool IsBusy { get; private set; }
        #endregion
        //----------Properties-----------End

        //----------Commands-----------Start
        #region Main view button Commands
        public BindableCommand AlignCommand => _alignCommand ?? (_alignCommand = new BindableCommand(() => OnAlign().ConfigureAwait(false)));
        /// <summary>
        /// Ignores the click while another operation runs. The connection is checked again on
        /// whichever transport the device uses, and the answer is written to that transport's
        /// IsOnline. If the device then reads as offline, a close-only error is shown and
        /// _performGoBack makes its Close button leave the page. The command only starts this task
        /// and does not wait for it, so IsBusy is what stops a second click from starting a second
        /// helper.
        /// </summary>
        private async Task OnAlign()
        {
            if (!this.IsBusy)
            {
                if (CurrentDevice.IsNetworkConnected)
                {
                    CurrentDevice.Discovery.Network.IsOnline = await this._connectionHelper.VerifyNetworkConnection(CurrentDevice, true);
                }
                else
                {
                    CurrentDevice.Discovery.Usb.IsOnline = await this._connectionHelper.VerifyUsbConnection(CurrentDevice);
                }
                if (!CurrentDevice.IsOnline)
                {
                    DisplayError(GetErrorString(StatusType.OfflineError), _resourceInstance.GetString("CheckConnection"));
                    _performGoBack = true;
                    return;
                }
                // IsBusy stays true for the whole helper run, because
                // PerformAlignmentOrCalibration awaits the helper's Run. It is cleared only after
                // that await completes.
                this.IsBusy = true;
                await PerformAlignmentOrCalibration(null);
                this.IsBusy = false;
            }
        }
        public BindableCommand CleanCommand => _cleanCommand ?? (_cleanCommand = new BindableCommand(() => OnClean().ConfigureAwait(false)));
        /// <summary>
        /// Same busy guard and connection check as OnAlign, but it starts a cleaning helper.
        /// PerformCleaning chooses pen or laser cleaning from PenCleaningSupported.
        /// </summary>
        private async Task OnClean()
        {
            if (!this.IsBusy)
            {
                if (CurrentDevice.IsNetworkConnected)
                {
                    CurrentDevice.Discovery.Network.IsOnline = await this._connectionHelper.VerifyNetworkConnection(CurrentDevice, true);
                }
                else
                {
                    CurrentDevice.Discovery.Usb.IsOnline = await this._connectionHelper.VerifyUsbConnection(CurrentDevice);
                }
                if (!CurrentDevice.IsOnline)
                {
                    DisplayError(GetErrorString(StatusType.OfflineError), _resourceInstance.GetString("CheckConnection"));
                    _performGoBack = true;
                    return;
                }
                this.IsBusy = true;
                await PerformCleaning(null);
                this.IsBusy = false;
            }
        }
        #endregion
        #region Information Dialog button Commands
        public BindableCommand InfoDialogCancelCommand => _infoDialogCancelCommand ?? (_infoDialogCancelCommand = new BindableCommand(() => OnInfoDialogCancel().ConfigureAwait(false)));
        /// <summary>
        /// Writes the helper's next state first. It then hides the dialog, which also re-enables
        /// title bar navigation.
        /// </summary>
        private async Task OnInfoDialogCancel()
        {
            InformationDialogButtonHandler(ButtonType.Cancel);
            await HideInformationDialog();
        }
        public BindableCommand InfoDialogCloseCommand => _infoDialogCloseCommand ?? (_infoDialogCloseCommand = new BindableCommand(OnInfoDialogClose));
        private void OnInfoDialogClose()
        {
            // Only the state changes here: the helper's exit state hides the dialog. Hidden first, it
            // would be raised once more by the helper's done state before the helper saw the change.
            InformationDialogButtonHandler(ButtonType.Close);
        }
        #endregion
        #region ErrorDialog button Commands
        public BindableCommand ErrorDialogCancelCommand => _errorDialogCancelCommand ?? (_errorDialogCancelCommand = new BindableCommand(OnErrorDialogCancel));
        private void OnErrorDialogCancel()
        {
            ShowErrorDialog = false;
            ErrorDialogCancelButtonHandler();
        }
        public BindableCommand ErrorDialogCloseCommand => _errorDialogCloseCommand ?? (_errorDialogCloseCommand = new BindableCommand(OnErrorDialogClose));
        /// <summary>
        /// The go-back path serves the offline errors raised by OnAlign, OnClean and ConnectDevice.
        /// It bypasses the helper entirely, so a helper left from an earlier run is not moved by
        /// this click. Any other Close goes to ErrorDialogCloseButtonHandler, which decides from
        /// the maintenance type whether to hide the dialog.
        /// </summary>
        private void OnErrorDialogClose()
        {
            if (_performGoBack)
            {
                ShowErrorDialog = false;
                _performGoBack = false;
                // _shellTitleBar is null when Initialize was called without one. In that case the
                // dialog closes but no navigation happens.
                _shellTitleBar?.GoBack();
                return;
            }
            ErrorDialogCloseButtonHandler();
        }
        public BindableCommand ErrorDialogRetryCommand => _errorDialogRetryCommand ?? (_errorDialogRetryCommand = new BindableCommand(OnErrorDialogRetry));
        /// <summary>
        /// Hides the dialog first. ErrorDialogRetryButtonHandler is async void, so this method
        /// returns before any hide awaited inside it has finished.
        /// </summary>
        private void OnErrorDialogRetry()
        {
            ShowErrorDialog = false;
            ErrorDialogRetryButtonHandler();
        }
        #endregion
        #region CleanLevelDialog button Commands
        /// <summary>
        /// Both clean level buttons map straight onto helper states: Level asks for the next
        /// cleaning level (InitiateCleanningLevel), and Done ends cleaning (ExitCleaning).
        /// </summary>
        public BindableCommand CleanLevelDialogLevelCommand => _cleanLevelDialogLevelCommand ?? (_cleanLevelDialogLevelCommand = new BindableCommand(CleanLevelDialogLevelButtonHandler));
        public BindableCommand CleanLevelDialogDoneCommand => _cleanLevelDialogDoneCommand ?? (_cleanLevelDialogDoneCommand = new BindableCommand(CleanLevelDialogDoneButtonHandler));
        #endregion
        #region SemiAutoLevelDialog button Commands
        /// <summary>
        /// The semi-auto buttons mean different things in the print step and the scan step. Their
        /// handlers decide from the helper's current state, not from the button alone.
        /// </summary>
        public BindableCommand SemiAutoLevelDialogLevelCommand => _semiAutoLevelDialogLevelCommand ?? (_semiAutoLevelDialogLevelCommand = new BindableCommand(SemiAutoLevelDialogLevelButtonHandler));
        public BindableCommand SemiAutoLevelDialogNexOrExitCommand => _semiAutoLevelDialogNexOrExitCommand ?? (_semiAutoLevelDialogNexOrExitCommand = new BindableCommand(SemiAutoLevelDialogNextOrExitButtonHandler));
        public BindableCommand SemiAutoLevelDialogBackCommand => _semiAutoLevelDialogBackCommand ?? ( _semiAutoLevelDialogBackCommand = new BindableCommand(SemiAutoLevelDialogBackButtonHandler));
        #endregion
        #region ManualAlignmentChoicesDialog button commands
        public BindableCommand ManualAlignmentChoicesDialogDoneCommand => _manualAlignmentChoicesDialogDoneCommand ?? (_manualAlignmentChoicesDialogDoneCommand = new BindableCommand(ManualAlignmentChoicesDialogDoneButtonHandler));
        public BindableCommand ManualAlignmentChoicesDialogExitCommand => _manualAlignmentChoicesDialogExitCommand ?? (_manualAlignmentChoicesDialogExitCommand = new BindableCommand(ManualAlignmentChoicesDialogExitButtonHandler));
        #endregion
        #region ScanErrorDialog button commands
        public BindableCommand ScanErrorDialogBackCommand => _scanErrorDialogBackCommand ?? (_scanErrorDialogBackCommand = new BindableCommand(ScanErrorDialogBackButtonHandler));
        #endregion

        //----------Commands-----------End

        //----------Feature group determination methods-----------Start

        #region Feature group determination
        public async Task CheckDeviceFeaturesSupport()
        {
            // Calibration is checked before cleaning because CheckPenCleaningSupport reads
            // CalibrationSupported to choose between laser and pen cleaning. The alignment check
            // does not depend on the other two and runs last.
            await CheckCalibrationSupport();
            await CheckPenCleaningSupport();
            await CheckPenAlignmentSupport();
            // && binds tighter than ||, so the not-supported message shows in two cases: all four
            // support flags are false, or the device has neither a network nor a USB connection.
            // Example: pen cleaning is supported but both connection flags are false. The message
            // still shows, and the two buttons keep the false values that Initialize gave them.
            if(!_penCleaningSupported && !_penAlignmentSupported && !_calibrationSupported && !_laserCleaningSupported 
                || (!CurrentDevice.IsNetworkConnected && !CurrentDevice.IsUsbConnected))
            {
                ShowMaintenanceOperationsNotSupported = true;
            }
            else
            {
                // Each main button covers two operations: cleaning covers pen or laser cleaning,
                // and alignment covers pen alignment or calibration.
                ShowPenCleaningButton = _penCleaningSupported || _laserCleaningSupported;
                ShowAlignmentButton = _penAlignmentSupported || _calibrationSupported;
                ShowMaintenanceOperationsNotSupported = false;
            }
            // Clears the spinner that Initialize turned on, whichever branch was taken.
            WaitingForData = false;
        }
        #endregion
        //----------Feature group determination methods-----------End

        //----------Maintenance check methods-----------Start

        #region Maintenance Checks

        public async Task PerformAlignmentOrCalibration(IMaintenanceHelper maintenanceHelper)
        {
            // The type starts at Undefined. If neither alignment nor calibration is supported, no
            // helper runs and every dialog handler switch changes nothing. A non-null
            // maintenanceHelper is used as given, while the commands pass null so that a new
            // helper is built.
            CurrentMaintenanceType = MaintenanceType.Undefined;
            //prefer printheadAlignment over calibration
            if (_penAlignmentSupported)
            {
                await PerformPenAlignment(maintenanceHelper);
            }
            else if (_calibrationSupported)
            {
               await PerformCalibration(maintenanceHelper);
            }
        }

        /// <summary>
        /// Installs the given helper or builds a CleaningHelper with this view model. It then sets
        /// the type from PenCleaningSupported: true gives PenCleaning and false gives
        /// LaserCleaning. The type is set before Run, so the dialog handlers and the progress texts
        /// used during the run see it.
        /// </summary>
        public async Task PerformCleaning(IMaintenanceHelper maintenanceHelper)
        {
            
            if (maintenanceHelper != null)
            {
                _maintenanceHelper = maintenanceHelper;
            }
            else
            {
                _maintenanceHelper = new CleaningHelper(this, _resourceInstance, _currentDeviceManager, _intPrintServiceProvider, _status, _logger);
            }
            if (_maintenanceHelper != null)
            {
                CurrentMaintenanceType = PenCleaningSupported ? MaintenanceType.PenCleaning : MaintenanceType.LaserCleaning;
                await _maintenanceHelper.Run();
            }
        }
        #endregion
        //----------Maintenance check methods-----------End
        
        #region Common General UI helper methods
        public string GetString(string id)
        {
            // Returns an empty string instead of null when the maintenance resources were not
            // registered, so text properties get empty text.
            if (_resourceInstance != null)
            {
                return _resourceInstance.GetString(id);
            }
            return string.Empty;
        }
        #endregion
        // methods that can be invoked by modules
        #region Button Handlers that could be invoked by modules
        public void InformationDialogButtonHandler(ButtonType buttonType)
        {
            // Before the first operation starts there is no helper to drive, so the click is
            // ignored.
            if(_maintenanceHelper == null)
            {
                return;
            }
            // Cancel asks the alignment flows and pen cleaning to stop as a user cancel, while
            // laser cleaning and calibration go straight to Exit. Example: CurrentMaintenanceType
            // LaserCleaning with Cancel gives MaintenanceState.Exit. Undefined leaves the state
            // unchanged.
            if (buttonType == ButtonType.Cancel)
            {
                switch(_currentMaintenanceType)
                {
                    case MaintenanceType.PenCleaning:
                    case MaintenanceType.ManualAlignment:
                    case MaintenanceType.AutoAlignment:
                    case MaintenanceType.SemiAutoAlignment:
                        _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
                        break;
                    case MaintenanceType.LaserCleaning:
                    case MaintenanceType.Calibration:
                        _maintenanceHelper.CurrentState = MaintenanceState.Exit;
                        break;
                    default:
                        break;
                }
                
            }
            // Close picks the exit state of the flow in progress. Both cleanings share
            // ExitCleaning, manual and semi-auto alignment each have their own exit state, and
            // auto alignment and calibration use plain Exit. A ButtonType other than Cancel or
            // Close changes nothing.
            if (buttonType == ButtonType.Close)
            {
                switch (_currentMaintenanceType)
                {
                    case MaintenanceType.PenCleaning:
                    case MaintenanceType.LaserCleaning:
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
                        break;
                    case MaintenanceType.ManualAlignment:
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitManual;
                        break;
                    case MaintenanceType.AutoAlignment:
                    case MaintenanceType.Calibration:
                        _maintenanceHelper.CurrentState = MaintenanceState.Exit;
                        break;
                    case MaintenanceType.SemiAutoAlignment:
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitSemiAuto;
                        break;
                    default:
                        break;
                }
            }
        }

        public void CleanLevelDialogLevelButtonHandler()
        {
            if (_maintenanceHelper == null)
            {
                return;
            }
            _maintenanceHelper.CurrentState = MaintenanceState.InitiateCleanningLevel;
        }

        public void CleanLevelDialogDoneButtonHandler()
        {
            if (_maintenanceHelper == null)
            {
                return;
            }
            _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
        }

        /// <summary>
        /// PromptForSemiAutoPrint is the print step, and any other current state counts as the scan
        /// step. Example: in the print step this button moves to StartPrintAlingmentPage; in the
        /// scan step it moves to StartScanAlingmentPage.
        /// </summary>
        public void SemiAutoLevelDialogLevelButtonHandler()
        {
            _logger.LogEnter(nameof(SemiAutoLevelDialogLevelButtonHandler));
            if (_maintenanceHelper == null)
            {
                return;
            }
            if (_maintenanceHelper.CurrentState == MaintenanceState.PromptForSemiAutoPrint)
            {
                _maintenanceHelper.CurrentState = MaintenanceState.StartPrintAlingmentPage;
            }
            else
            {
                _maintenanceHelper.CurrentState = MaintenanceState.StartScanAlingmentPage;
            }
            _logger.LogExit(nameof(SemiAutoLevelDialogLevelButtonHandler));
        }
        /// <summary>
        /// In the print step the button reads Next and moves on to the scan prompt. In the scan
        /// step DisplaySemiAutoDialog labels it Exit, and it ends semi-auto alignment.
        /// </summary>
        public void SemiAutoLevelDialogNextOrExitButtonHandler()
        {
            _logger.LogEnter(nameof(SemiAutoLevelDialogNextOrExitButtonHandler));
            if (_maintenanceHelper == null)
            {
                return;
            }
            if (_maintenanceHelper.CurrentState == MaintenanceState.PromptForSemiAutoPrint)
            {
                _maintenanceHelper.CurrentState = MaintenanceState.TransitionToPromptForSemiAutoScan;
            }
            else
            {
                _maintenanceHelper.CurrentState = MaintenanceState.ExitSemiAuto;
            }
            _logger.LogExit(nameof(SemiAutoLevelDialogNextOrExitButtonHandler));
        }
        /// <summary>
        /// The reverse of Next. From the print step, Back leaves semi-auto alignment; from the scan
        /// step, it returns to the print prompt.
        /// </summary>
        public void SemiAutoLevelDialogBackButtonHandler()
        {
            _logger.LogEnter(nameof(SemiAutoLevelDialogBackButtonHandler));
            if (_maintenanceHelper == null)
            {
                return;
            }
            if (_maintenanceHelper.CurrentState == MaintenanceState.PromptForSemiAutoPrint)
            {
                _maintenanceHelper.CurrentState = MaintenanceState.ExitSemiAuto;
            }
            else
            {
                _maintenanceHelper.CurrentState = MaintenanceState.TransitionToPromptForSemiAutoPrint;
            }
            _logger.LogExit(nameof(SemiAutoLevelDialogBackButtonHandler));
        }
        /// <summary>
        /// Exit in the pattern choices dialog always cancels as the user, whatever state the helper
        /// is in.
        /// </summary>
        public void ManualAlignmentChoicesDialogExitButtonHandler()
        {
            _logger.LogEnter(nameof(ManualAlignmentChoicesDialogExitButtonHandler));
            if (_maintenanceHelper == null)
            {
                return;
            }
            _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
            _logger.LogExit(nameof(ManualAlignmentChoicesDialogExitButtonHandler));
        }
        /// <summary>
        /// In PromptForPatternChoices, Done is accepted only when every row that has choices also
        /// has a selection. On success, AllManualPatternsSelected also copies those selections into
        /// ManualPatterns. An incomplete form moves to RePromptForPatternChoices instead. Done in
        /// any other state ends manual alignment.
        /// </summary>
        public void ManualAlignmentChoicesDialogDoneButtonHandler()
        {
            _logger.LogEnter(nameof(ManualAlignmentChoicesDialogDoneButtonHandler));
            if (_maintenanceHelper == null)
            {
                return;
            }
            if (_maintenanceHelper.CurrentState == MaintenanceState.PromptForPatternChoices)
            {
                if(AllManualPatternsSelected() )
                {
                    _maintenanceHelper.CurrentState = MaintenanceState.TransitionToSetManualPattern;
                }
                else
                {
                    _maintenanceHelper.CurrentState = MaintenanceState.RePromptForPatternChoices;
                }
            }
            else
            {
                _maintenanceHelper.CurrentState = MaintenanceState.ExitManual;
            }
            _logger.LogExit(nameof(ManualAlignmentChoicesDialogDoneButtonHandler));
        }
        /// <summary>
        /// Cancel on an error dialog. While the helper is in DisplayStatusError, semi-auto, manual
        /// and both cleaning flows exit to their own exit states. Otherwise the alignment flows and
        /// pen cleaning cancel as the user, and laser cleaning goes to Exit. Auto alignment and
        /// calibration always cancel as the user. Example: semi-auto in DisplayStatusError gives
        /// ExitSemiAuto, and in any other state gives UserCancel. The dialog is hidden even when no
        /// helper exists.
        /// </summary>
        public void ErrorDialogCancelButtonHandler()
        {
            ShowErrorDialog = false;
            if (_maintenanceHelper == null)
            {
                return;
            }
            switch (_currentMaintenanceType)
            {
                case MaintenanceType.AutoAlignment:
                case MaintenanceType.Calibration:
                    _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
                    break;
                case MaintenanceType.SemiAutoAlignment:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitSemiAuto;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
                    }
                    break;
                case MaintenanceType.ManualAlignment:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitManual;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
                    }
                    break;
                case MaintenanceType.PenCleaning:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.UserCancel;
                    }
                    break;
                case MaintenanceType.LaserCleaning:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.Exit;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Close on an error dialog. For the alignment flows the decision rests on PreviousState:
        /// an error that follows CheckPenAlignmentCalibrationState ends the flow, and any other
        /// error sends the helper back to WaitingOnJobGetDeviceStatus. The cleaning flows and
        /// calibration decide from CurrentState instead.
        /// </summary>
        public void ErrorDialogCloseButtonHandler()
        {
            // For manual alignment, this method leaves ShowErrorDialog as it is. For every other
            // type it hides the dialog here, by clearing the flag without re-enabling title bar
            // navigation.
            if (ShowErrorDialog && _currentMaintenanceType != MaintenanceType.ManualAlignment)
            {
                ShowErrorDialog = false;
            }
            if (_maintenanceHelper == null)
            { return; } 
            switch (_currentMaintenanceType)
            {
                case MaintenanceType.AutoAlignment:
                    if (_maintenanceHelper.PreviousState == MaintenanceState.CheckPenAlignmentCalibrationState)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.Exit;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                    }
                    break;
                case MaintenanceType.SemiAutoAlignment:
                    if (_maintenanceHelper.PreviousState == MaintenanceState.CheckPenAlignmentCalibrationState)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitSemiAuto;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                    }
                    break;
                case MaintenanceType.ManualAlignment:
                    if (_maintenanceHelper.PreviousState == MaintenanceState.CheckPenAlignmentCalibrationState)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitManual;
                    }
                    else if(_maintenanceHelper.CurrentState == MaintenanceState.RePromptForPatternChoices)
                    {
                        // RePromptForPatternChoices, which the Done handler sets when rows are
                        // left unselected, goes back to PromptForPatternChoices on Close instead
                        // of waiting on the job.
                        _maintenanceHelper.CurrentState = MaintenanceState.PromptForPatternChoices;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                    }
                    break;
                // Pen cleaning and calibration share this branch, so closing a calibration error
                // while in CheckDeviceStatus also moves to ExitCleaning.
                case MaintenanceType.PenCleaning:
                case MaintenanceType.Calibration:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.CheckDeviceStatus)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                    }
                    break;
                // Laser cleaning: FrontPanelInterventionNeeded goes to Exit, FrontPanelPrompt goes
                // to ExitCleaning, and any other state goes back to WaitingOnJobGetDeviceStatus.
                case MaintenanceType.LaserCleaning:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.FrontPanelInterventionNeeded)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.Exit;
                    }
                    else if (_maintenanceHelper.CurrentState == MaintenanceState.FrontPanelPrompt)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.ExitCleaning;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Retry on an error dialog. As async void, callers cannot await it or catch its
        /// exceptions. Auto alignment restarts at the calibration state check, and calibration
        /// restarts at the device status check. The other types branch on the helper's current
        /// state below.
        /// </summary>
        public async void ErrorDialogRetryButtonHandler()
        {
            ShowErrorDialog = false;
            if (_maintenanceHelper == null)
            {
                return;
            }
            MaintenanceType maintType = _currentMaintenanceType;
            switch (maintType)
            {
                case MaintenanceType.AutoAlignment:
                    _maintenanceHelper.CurrentState = MaintenanceState.CheckPenAlignmentCalibrationState;
                    break;
                case MaintenanceType.SemiAutoAlignment:
                    // A job error met while waiting is retried by going back to waiting for the
                    // job to finish. Any other semi-auto error re-checks the device status.
                    if(_maintenanceHelper.CurrentState == MaintenanceState.WaitingOnJobDisplayError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobDone;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.CheckDeviceStatus;
                    }
                    break;
                case MaintenanceType.ManualAlignment:
                    if (_maintenanceHelper.CurrentState == MaintenanceState.WaitingOnJobDisplayError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.WaitingOnJobDone;
                    }
                    else if (!string.IsNullOrEmpty(_maintenanceHelper.CurrentSessionUri) && !string.IsNullOrEmpty(_maintenanceHelper.CurrentJobUri))
                    {
                        // When the helper holds both a session URI and a job URI, retry goes to
                        // TransitionToChoosePatternPrompt. When either is null or empty, it
                        // restarts from CheckPenAlignmentCalibrationState.
                        _maintenanceHelper.CurrentState = MaintenanceState.TransitionToChoosePatternPrompt;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.CheckPenAlignmentCalibrationState;
                    }
                    break;
                case MaintenanceType.Calibration:
                    _maintenanceHelper.CurrentState = MaintenanceState.CheckDeviceStatus;
                    break;
                case MaintenanceType.PenCleaning:
                    // Pen cleaning retries in three ways. From DisplayStatusError it goes back to
                    // CheckDeviceStatus. While already in CheckDeviceState it gives up with
                    // FailGetDeviceStatus and hides the dialog through HideErrorDialog, which also
                    // re-enables navigation. Any other state moves to CheckDeviceState. Example: a
                    // retry from another state sets CheckDeviceState. If the error dialog returns
                    // while the helper is still there, the next retry sets FailGetDeviceStatus.
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.CheckDeviceStatus;
                    }
                    else if(_maintenanceHelper.CurrentState == MaintenanceState.CheckDeviceState)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.FailGetDeviceStatus;
                        await HideErrorDialog();
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.CheckDeviceState;
                    }
                    break;
                case MaintenanceType.LaserCleaning:
                    // Laser cleaning: DisplayStatusError re-checks the device status, and any
                    // other state starts cleaning again.
                    if (_maintenanceHelper.CurrentState == MaintenanceState.DisplayStatusError)
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.CheckDeviceStatus;
                    }
                    else
                    {
                        _maintenanceHelper.CurrentState = MaintenanceState.StartCleaning;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Back on the scan error dialog always ends the operation with Exit. The flag is cleared
        /// directly, so title bar navigation stays as it was.
        /// </summary>
        public void ScanErrorDialogBackButtonHandler()
        {
            ShowScanErrorDialog = false;
            if (_maintenanceHelper == null)
            {
                return;
            }
            _maintenanceHelper.CurrentState = MaintenanceState.Exit;
        }
        #endregion

        #region Common UI management helper methods
        /// <summary>
        /// Only CleaningLevelOne is treated separately. Any other level shows the level two texts
        /// with the third level button. Example: CleaningLevelTwo gives Level2_Title and
        /// ThirdLevelClean_Button, while CleaningLevelOne gives Level1_Title and
        /// SecondLevelClean_Button.
        /// </summary>
        public async Task DisplayCleanLevelDialog(InternalPrintPageType currentCleaningLevel)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                WaitingForData = false;
                // The title bar is optional. Without one, the dialog opens but navigation is not
                // locked.
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                // string.Format with no arguments still parses the resource text as a format
                // string. A doubled brace would be collapsed and a lone brace would raise
                // FormatException, so the texts read here must not contain braces.
                CleanLevelButtonDoneText = string.Format(_resourceInstance.GetString("Done"));
                if (currentCleaningLevel == InternalPrintPageType.CleaningLevelOne)
                {
                    CleanLevelTitleText = string.Format(_resourceInstance.GetString("Level1_Title"));
                    CleanLevelButtonLevelText = string.Format(_resourceInstance.GetString("SecondLevelClean_Button"));
                    CleanLevelText1 = string.Format(_resourceInstance.GetString("Level1_Body"));
                }
                else
                {
                    CleanLevelTitleText = string.Format(_resourceInstance.GetString("Level2_Title"));
                    CleanLevelButtonLevelText = string.Format(_resourceInstance.GetString("ThirdLevelClean_Button"));
                    CleanLevelText1 = string.Format(_resourceInstance.GetString("Level2_Body"));
                }
                // The dialog flag is raised last, after every text is in place.
                ShowCleanLevelDialog = true;
            });
        }

        /// <summary>
        /// Only Level1Print selects the print step: Next button, step one of two, printer icon.
        /// Every other calibration state shows the scan step: Exit button, step two of two, scan
        /// icon. Unlike the other Display methods, it leaves title bar navigation alone, although
        /// HideSemiAutoLevelDialog always re-enables it.
        /// </summary>
        public async Task DisplaySemiAutoDialog(PenCalibrationState currentCalibrationState)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                WaitingForData = false;
                if (currentCalibrationState == PenCalibrationState.Level1Print)
                {
                    SemiAutoLevelButtonNextOrExitText = string.Format(_resourceInstance.GetString("Next"));
                    SemiAutoLevelTitleText = string.Format(_resourceInstance.GetString("AlignPrintheads_Title"));
                    SemiAutoLevelButtonLevelText = string.Format(_resourceInstance.GetString("PrintAlignmentPage_Button"));
                    SemiAutoLevelText1 = string.Format(_resourceInstance.GetString("NeedPrintedPage"));
                    SemiAutoStepText = string.Format(_resourceInstance.GetString("StepOneOfTwo"));
                    SemiAutoImageUri = _resourceInstance.GetImageUri("printerIcon.png");
                }
                else
                {
                    SemiAutoLevelButtonNextOrExitText = string.Format(_resourceInstance.GetString("Exit"));
                    SemiAutoLevelTitleText = string.Format(_resourceInstance.GetString("AlignPrintheads_Title"));
                    SemiAutoLevelButtonLevelText = string.Format(_resourceInstance.GetString("ScanAlignmentPage_Button"));
                    SemiAutoLevelText1 = string.Format(_resourceInstance.GetString("ScanPage2"));
                    SemiAutoStepText = string.Format(_resourceInstance.GetString("StepTwoOfTwo"));
                    SemiAutoImageUri = _resourceInstance.GetImageUri("scanIcon.png");
                }
                ShowSemiAutoLevelDialog = true;
            });
        }
        /// <summary>
        /// Sets only the texts and image of the pattern choices dialog. The rows it lists are
        /// whatever AllRowsSource holds, which CopyManualPatterns fills.
        /// </summary>
        public async Task DisplayManualAlignmentChoicesDialog(List<IXVEVO.Jarvis.DeviceSvcs.Definitions.RowPatterns> manualPatterns)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                WaitingForData = false;
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                ManualAlignmentTitleText = string.Format(_resourceInstance.GetString("AlignmentChoices_Title"));
                ManualAlignmentText = string.Format(_resourceInstance.GetString("ExaminePage")) + " ";
                ManualAlignmentText1 = string.Format(_resourceInstance.GetString("EachRow"));
                ManualAlignmentDoneText = string.Format(_resourceInstance.GetString("Done"));
                ManualAlignmentExitText = string.Format(_resourceInstance.GetString("Exit"));
                ManualAlignmentImageUri = _resourceInstance.GetImageUri("scanIcon.png");
                ShowManualAlignmentChoicesDialog = true;
            });
        }

        /// <summary>
        /// Shows either the progress form or the finished form of the information dialog. The texts
        /// are chosen from CurrentMaintenanceType, so the type must be set before this is called;
        /// with Undefined, the title and body keep their previous values. printing is passed to the
        /// progress texts only.
        /// </summary>
        public async Task DisplayInformationDialog(bool showProgress, string jobUri, bool printing)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                WaitingForData = false;
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                if (showProgress)
                {
                    SetProgressStrings(printing);
                    CancelText = string.Format(_resourceInstance.GetString("Cancel"));
                    // Cancel appears only while a job URI is known. Example: a null or empty
                    // jobUri shows progress with no button at all, since Close is also hidden in
                    // this branch.
                    if (string.IsNullOrEmpty(jobUri))
                    {
                        ShowCancelButton = false;
                    }
                    else
                    {
                        ShowCancelButton = true;
                    }
                    ShowProgress = true;
                    ShowCloseButton = false;
                }
                else
                {
                    SetJobFinishedStrings();
                    CloseText = string.Format(_resourceInstance.GetString("Close"));
                    ShowCancelButton = false;
                    ShowProgress = false;
                    ShowCloseButton = true;
                }
                ShowInfoDialog = true;
            });
        }

        /// <summary>
        /// If an error dialog is already showing, only navigation is locked again, and the first
        /// error's texts and buttons stay. The title comes from the device status through
        /// GetErrorString. Back gives Close, plus Cancel when a job URI is known; Exit gives Retry
        /// and Cancel; Close gives Close alone. Any other ButtonType leaves the button flags from
        /// the previous error. Unlike the information dialogs, WaitingForData is not cleared here.
        /// </summary>
        public async Task DisplayErrorDialog(IDeviceStatus status, String errorMsg, ButtonType buttons, String currentJobUri)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                if (!ShowErrorDialog)
                {
                    String errorTitle = GetErrorString(status);
                    ErrorTitle = errorTitle;
                    ErrorMessage = errorMsg;
                    CancelText = string.Format(_resourceInstance.GetString("Cancel"));

                    if (buttons == ButtonType.Back)
                    {
                        CloseText = string.Format(_resourceInstance.GetString("Close"));
                        ShowErrorCloseButton = true;
                        ShowErrorRetryButton = false;
                        if (!string.IsNullOrEmpty(currentJobUri))
                        {
                            ShowErrorCancelButton = true;
                        }
                        else
                        {
                            ShowErrorCancelButton = false;
                        }
                    }
                    else if (buttons == ButtonType.Exit)
                    {
                        RetryText = string.Format(_resourceInstance.GetString("Retry"));
                        ShowErrorCloseButton = false;
                        ShowErrorRetryButton = true;
                        ShowErrorCancelButton = true;
                    }
                    else if (buttons == ButtonType.Close)
                    {
                        CloseText = string.Format(_resourceInstance.GetString("Close"));
                        ShowErrorCloseButton = true;
                        ShowErrorRetryButton = false;
                        ShowErrorCancelButton = false;
                    }


                    ShowErrorDialog = true;
                }
            });
        }

        /// <summary>
        /// Same button rules and the same check for an error already on screen as the status
        /// overload, but the caller supplies the title text.
        /// </summary>
        public async Task DisplayErrorDialog(String errorTitle, String errorMsg, ButtonType buttons, String currentJobUri)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                if (!ShowErrorDialog)
                {
                    ErrorTitle = errorTitle;
                    ErrorMessage = errorMsg;
                    CancelText = string.Format(_resourceInstance.GetString("Cancel"));
                    if (buttons == ButtonType.Back)
                    {
                        CloseText = string.Format(_resourceInstance.GetString("Close"));
                        ShowErrorCloseButton = true;
                        ShowErrorRetryButton = false;
                        if (!string.IsNullOrEmpty(currentJobUri))
                        {
                            ShowErrorCancelButton = true;
                        }
                        else
                        {
                            ShowErrorCancelButton = false;
                        }
                    }
                    else if (buttons == ButtonType.Exit)
                    {
                        RetryText = string.Format(_resourceInstance.GetString("Retry"));
                        ShowErrorCloseButton = false;
                        ShowErrorRetryButton = true;
                        ShowErrorCancelButton = true;
                    }
                    else if (buttons == ButtonType.Close)
                    {
                        CloseText = string.Format(_resourceInstance.GetString("Close"));
                        ShowErrorCloseButton = true;
                        ShowErrorRetryButton = false;
                        ShowErrorCancelButton = false;
                    }

                    ShowErrorDialog = true;
                }
            });
        }
        /// <summary>
        /// The title and body come through GetString, so a missing maintenance module gives empty
        /// texts. The Back label is read directly from the resource instance.
        /// </summary>
        public async Task DisplayScanErrorDialog()
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                WaitingForData = false;
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(true);
                }
                ScanErrorBackButtonText = string.Format(_resourceInstance.GetString("Back"));
                ScanErrorTitleText = GetString("AlignmentError_UnableToAlign");
                ScanErrorBodyText = GetString("IncorrectlyPlaced");
                ShowScanErrorDialog = true;
            });
        }

        /// <summary>
        /// Looks up a key in the device status resources, or returns an empty string when that
        /// module is not registered.
        /// </summary>
        private string GetStatusHelperLibraryString(String id)
        {
            if (_statusResourceInstance != null)
            {
                return _statusResourceInstance.GetString(id);
            }
            return string.Empty;
        }
        /// <summary>
        /// Describes the device's current error first. Only when that is UnknownError does it
        /// describe SupportedCurrentStatus instead. The supply type of CurrentDevice is passed
        /// along, or null when no device is set.
        /// </summary>
        private string GetStatusHelperLibraryString(IDeviceStatus status)
        {
            if (_statusHelper != null)
            {
                if (status.CurrentError != StatusType.UnknownError)
                {
                    return _statusHelper.GetString(status.CurrentError, status.IoRef, status.AlertDetails, CurrentDevice?.SupplyType);
                }
                else
                {
                    return _statusHelper.GetString(status.SupportedCurrentStatus, status.IoRef, status.AlertDetails, CurrentDevice?.SupplyType);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps a status to a device status resource key for an error title. The starting value is
        /// the generic DeviceStatus_PrinterProblem text, which any status without a case keeps.
        /// Example: Jam gives DeviceStatus_PrinterJam, OfflineError gives
        /// DeviceStatus_PrinterOffline, and MustCalibrate gives DeviceStatus_Calibrating. Several
        /// groups of statuses share one key, such as the three duplexer errors, which all give
        /// DeviceStatus_BadDuplexConnection.
        /// </summary>
        public string GetErrorString(StatusType errorStatus)
        {
            string status = this.GetStatusHelperLibraryString("DeviceStatus_PrinterProblem");
            switch (errorStatus)
            {
                case StatusType.AntiTheftError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_AntiTheft");
                    break;
                case StatusType.DuplexerCoverOpen:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_BadDuplexConnection");
                    break;
                case StatusType.DuplexerPaperError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_BadDuplexConnection");
                    break;
                case StatusType.DuplexerStall:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_BadDuplexConnection");
                    break;
                case StatusType.MustCalibrate:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_Calibrating");
                    break;
                case StatusType.DeviceAttentionError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.AttachI405Error:
                case StatusType.AttachI406Error:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_CartridgeMissing");
                    break;
                case StatusType.DeviceAttentionSinglePenMode:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_SingleCartridgeMode");
                    break;
                case StatusType.InvalidSupplies156:
                case StatusType.InvalidSupplies157:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_CartridgeFailure");
                    break;
                case StatusType.InvalidSuppliesCorrectedToBlank:
                case StatusType.OutOfSuppliesError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_OutOfSupplies");
                    break;
                case StatusType.InvalidSuppliesExpired:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_CartridgeExpired");
                    break;
                case StatusType.InvalidSuppliesQuarantine:
                case StatusType.InvalidSuppliesNoSupplyPages:
                case StatusType.InvalidSupplies151:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.InvalidSuppliesWrongSlot:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_CartridgeMisinstalled");
                    break;
                case StatusType.InvalidSuppliesOEM_I375:
                case StatusType.InvalidSuppliesOEM_I381:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_IncompatibleCartridge");
                    break;
                case StatusType.InvalidSuppliesOEM_I3Recoverable:
                case StatusType.InvalidSuppliesOEM_I392:
                case StatusType.InvalidSuppliesOEM_I3Unrecoverable:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_IncompatibleCartridge");
                    break;
                case StatusType.DeviceAttentionContactCustomerSupportCode99:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.InvalidSuppliesOEM_I354:
                case StatusType.InvalidSuppliesOEM_I386:
                case StatusType.InvalidSuppliesOEM_I394:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_IncompatibleCartridge");
                    break;
                case StatusType.InvalidSuppliesIntegrity:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_FailedOrMissingPrinthead");
                    break;
                case StatusType.InvalidSuppliesPrintperformance:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_FailedOrMissingPrinthead");
                    break;
                case StatusType.InvalidSuppliesSoakResult:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_FailedOrMissingPrinthead");
                    break;
                case StatusType.InvalidSuppliesNonhpink:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_NonHPSupplyDetected");
                    break;
                case StatusType.InvalidSuppliesMedia:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_FailedOrMissingPrinthead");
                    break;
                case StatusType.InspectionStepsDuty3:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PrintheadBarStall");
                    break;
                case StatusType.InkNotPresentForPriming:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_InkTooLowToPrime");
                    break;
                case StatusType.InkSubsystemError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_InkSystemFailed");
                    break;
                case StatusType.ImgdbScanner_DoorOpen:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_DoorOpen");
                    break;
                case StatusType.MediaEmptyRearLoading:
                case StatusType.MediaEmptyBootDataMissing:
                case StatusType.MediaEmptyPaperLoadActuatorError:
                case StatusType.MediaEmptyRearPaperStoreNotDetected:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_OutOfPaper");
                    break;
                case StatusType.MediaTrayMissing:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TrayMissing");
                    break;
                case StatusType.Tray2Missing:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_Tray2Missing");
                    break;
                case StatusType.InputTrayOverLoaded:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_InputTrayOverLoaded");
                    break;
                case StatusType.MediaOutputBinFull:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_OutputBinFull");
                    break;
                case StatusType.MediaOutputBinNotSeated:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_OutputBinClosed");
                    break;
                case StatusType.CarriageStallError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_CarriageStall");
                    break;
                case StatusType.Jam:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PrinterJam");
                    break;
                case StatusType.KernelAssertFailureError:
                case StatusType.EngineFinished:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PrinterError");
                    break;
                case StatusType.MediaSmallerThanMinimumDetectedError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.MediaSourceSelectableError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.MediaSourceAutoSelectedError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.MediaTrayMisfeedError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_UserInterventionRequired");
                    break;
                case StatusType.MediaStacked:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_MediaDryTimeWait");
                    break;
                case StatusType.MediaTypeNotExpected:
                case StatusType.MediaTypeNotMatchingPartsOfSize:
                case StatusType.MediaSizeNotMatchingMediaType:
                case StatusType.MediaSizeNotMatching:
                case StatusType.MediaTypeNotInTrain:
                case StatusType.MediaTypesNotMatchingActVsRpt:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PaperMismatch");
                    break;
                case StatusType.MediaTooShortToPrint:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PaperTooShortToPrint");
                    break;
                case StatusType.MediaTooLongToDuplex:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_MediaTooLongToDuplex");
                    break;
                case StatusType.MediaSizeSmallerThanMinimumDetected:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_OriginalToShort");
                    break;
                case StatusType.MediaUpsideDown:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_MediaUpsideDown");
                    break;
                case StatusType.AbortedJob:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PrinterError");
                    break;
                case StatusType.AdfPaperJam:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_ADPaperJam");
                    break;
                case StatusType.AdfDoorOpen:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_ADDoorOpen");
                    break;
                case StatusType.InvalidRecharge:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerInvalidRecharge");
                    break;
                case StatusType.SupplyError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerLevelError");
                    break;
                case StatusType.SupplyLevelSensorError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerLevelSensorError");
                    break;
                case StatusType.SupplyRechargeMotorError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerRechargeMotorError");
                    break;
                case StatusType.SupplySealIsInPlace:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerSealInPlace");
                    break;
                case StatusType.UnexpectedRecharge:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_TonerUnexpectedRecharge");
                    break;
                case StatusType.UnknownError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_Unknown");
                    break;
                case StatusType.OfflineError:
                    status = this.GetStatusHelperLibraryString("DeviceStatus_PrinterOffline");
                    break;
            }
            return status;
        }
        /// <summary>
        /// Resolves the text through the status helper, then replaces a result of exactly "Ready"
        /// with the generic printer problem text, so an error title does not read as a ready state.
        /// The comparison is on the resolved text and is ordinal and case-sensitive.
        /// </summary>
        public string GetErrorString(IDeviceStatus status)
        {
            string String = this.GetStatusHelperLibraryString(status);
            if (String == "Ready")
            {
                String = this.GetStatusHelperLibraryString("DeviceStatus_PrinterProblem");
            }
            return String;
        }
        /// <summary>
        /// With callDisableNav false, the dialog is hidden but title bar navigation stays locked.
        /// The flag is cleared only when it is set.
        /// </summary>
        public async Task HideInformationDialog(bool callDisableNav = true)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if ((_shellTitleBar != null) && callDisableNav)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowInfoDialog)
                {
                    ShowInfoDialog = false;
                }
            });
        }
        /// <summary>
        /// Same pattern as HideInformationDialog, applied to the clean level dialog.
        /// </summary>
        public async Task HideCleanLevelDialog(bool callDisableNav = true)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if ((_shellTitleBar != null) && callDisableNav)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowCleanLevelDialog)
                {
                    ShowCleanLevelDialog = false;
                }
            });
        }
        /// <summary>
        /// Always re-enables navigation when a title bar is present. There is no parameter to keep
        /// it locked.
        /// </summary>
        public async Task HideSemiAutoLevelDialog()
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowSemiAutoLevelDialog)
                {
                    ShowSemiAutoLevelDialog = false;
                }
            });
        }
        /// <summary>
        /// With callDisableNav false, the pattern choices dialog closes but navigation stays
        /// locked.
        /// </summary>
        public async Task HideManualAlignmentChoicesDialog(bool callDisableNav=true)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if ((_shellTitleBar != null) && callDisableNav)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowManualAlignmentChoicesDialog)
                {
                    ShowManualAlignmentChoicesDialog = false;
                }
            });
        }
        public async Task HideScanErrorDialog()
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (_shellTitleBar != null)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowScanErrorDialog)
                {
                    ShowScanErrorDialog = false;
                }
            });
        }
        /// <summary>
        /// Also awaited by the pen cleaning retry path, where navigation is re-enabled as the
        /// dialog is hidden.
        /// </summary>
        public async Task HideErrorDialog(bool callDisableNav = true)
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if ((_shellTitleBar != null) && callDisableNav)
                {
                    _shellTitleBar.DisableNavigation(false);
                }
                if (ShowErrorDialog)
                {
                    ShowErrorDialog = false;
                }
            });
        }
        #endregion

        #region Common feature group specific UI helpers -- PrintheadAlignment
        /// <summary>
        /// Picks the helper class from _alignmentMode, as set by CheckPenAlignmentSupport, and
        /// records the matching type before Run. A helper passed in replaces the one that would be
        /// built, in any of the three modes. NotSupported only resets the type, so nothing runs.
        /// </summary>
        private async Task PerformPenAlignment(IMaintenanceHelper maintenanceHelper)
        {
            switch (_alignmentMode)
            {
                case PenAlignmentMode.Auto:
                    if (maintenanceHelper != null)
                    {
                        _maintenanceHelper = maintenanceHelper;
                    }
                    else
                    {
                        _maintenanceHelper = new PenAlignmentAutoHelper(this, _resourceInstance, _currentDeviceManager, _intPrintServiceProvider, _status, _logger);
                    }
                    if (_maintenanceHelper != null)
                    {
                        CurrentMaintenanceType = MaintenanceType.AutoAlignment;
                        await _maintenanceHelper.Run();
                    }
                    break;
                case PenAlignmentMode.SemiAuto:
                    if (maintenanceHelper != null)
                    {
                        _maintenanceHelper = maintenanceHelper;
                    }
                    else
                    {
                        _maintenanceHelper = new PenAlignmentSemiAutoHelper(this, _resourceInstance, _currentDeviceManager, _intPrintServiceProvider, _status, _logger);
                    }
                    if (_maintenanceHelper != null)
                    {
                        CurrentMaintenanceType = MaintenanceType.SemiAutoAlignment;
                        await _maintenanceHelper.Run();
                    }
                    break;
                case PenAlignmentMode.Manual:
                    if (maintenanceHelper != null)
                    {
                        _maintenanceHelper = maintenanceHelper;
                    }
                    else
                    {
                        _maintenanceHelper = new PenAlignmentManualHelper(this, _resourceInstance, _currentDeviceManager, _intPrintServiceProvider, _status, _logger);
                    }
                    if (_maintenanceHelper != null)
                    {
                        this.CurrentMaintenanceType = MaintenanceType.ManualAlignment;
                        await _maintenanceHelper.Run();
                    }
                    break;
                case PenAlignmentMode.NotSupported:
                    CurrentMaintenanceType = MaintenanceType.Undefined;
                    break;
            }
        }

        #endregion
        #region Common Feature group specific UI helpers -- Calibration
        /// <summary>
        /// Installs the given helper or a new CalibrationHelper, and runs it as
        /// MaintenanceType.Calibration.
        /// </summary>
        private async Task PerformCalibration(IMaintenanceHelper maintenanceHelper)
        {
            if (maintenanceHelper != null)
            {
                _maintenanceHelper = maintenanceHelper;
            }
            else
            {
                _maintenanceHelper = new CalibrationHelper(this, _resourceInstance, _currentDeviceManager, _intPrintServiceProvider, _status, _logger);
            }
            if (_maintenanceHelper != null)
            {
                this.CurrentMaintenanceType = MaintenanceType.Calibration;
                await _maintenanceHelper.Run();
            }
        }
        #endregion

        #region common helper methods
        /// <summary>
        /// Starts a session on the device manager's selected item and must run before
        /// ConnectDevice. The title bar is kept for locking navigation and for going back. The
        /// capability cache and the pen cleaning flag are reset even when no device is selected,
        /// but the view state is reset only when one is. With no selected item, CurrentDevice keeps
        /// whatever an earlier call set.
        /// </summary>
        public void Initialize(IShellTitleBar shellTitleBar = null)
        {
            this._shellTitleBar = shellTitleBar;
            this._penCleaningSupported = false;
            this._internalPrintCapabilitiesList = null;
            if ((_currentDeviceManager.SelectedItem != null))
            {
                // as gives null when the selected item is of another type, and ConnectDevice then
                // returns without doing anything.
                this.CurrentDevice = _currentDeviceManager.SelectedItem as SmartAppDeviceDataContract;
                // Stays true until CheckDeviceFeaturesSupport or the offline error clears it.
                WaitingForData = true;
                this.ShowMaintenanceOperationsNotSupported = false;
                this.ShowCancelButton = false;
                this.ShowCloseButton = false;
                this.ShowProgress = false;
                this.ShowPenCleaningButton = false;
                this.ShowAlignmentButton = false;
                this.ShowErrorDialog = false;
                CurrentMaintenanceType = MaintenanceType.Undefined;
                this.IsBusy = false;
                // Replaced with a new empty collection, so the rows of an earlier session are
                // dropped.
                AllRowsSource = new ObservableCollection<RowPatternsItem>();

            }
        }

        /// <summary>
        /// Verifies the connection on the transport the device reports and records the answer on
        /// that transport. When online, features are checked before the button texts are set,
        /// because InitializeStrings reads the support flags. When offline, the close-only error is
        /// shown, and its Close leaves the page.
        /// </summary>
        public async Task ConnectDevice()
        {
            if (CurrentDevice == null)
            {
                return;
            }
            
            if (CurrentDevice.IsNetworkConnected)
            {
                CurrentDevice.Discovery.Network.IsOnline = await this._connectionHelper.VerifyNetworkConnection(CurrentDevice, true);
            }
            else
            {
                CurrentDevice.Discovery.Usb.IsOnline = await this._connectionHelper.VerifyUsbConnection(CurrentDevice);
            }
            if (CurrentDevice.IsOnline)
            {
                await CheckDeviceFeaturesSupport();
                InitializeStrings();
            }
            else
            {
                DisplayError(GetErrorString(StatusType.OfflineError), _resourceInstance.GetString("CheckConnection"));
                _performGoBack = true;
            }
        }

        /// <summary>
        /// Follows the same preferences as the operations: alignment texts over calibration texts,
        /// and pen cleaning texts over laser cleaning texts. When neither of a pair is supported,
        /// that button's texts are not set. The not-supported message text is always set.
        /// </summary>
        private void InitializeStrings()
        {
            if (PenAlignmentSupported)
            {
                AlignButtonTitleText = GetString("AlignPrintheads_Title");
                AlignButtonTitleBody = GetString("AlignPrintheads_Body");
            }
            else if (CalibrationSupported)
            {
                AlignButtonTitleText = GetString("CalibratePrinter_Title");
                AlignButtonTitleBody = GetString("CalibratePrinter_Body");
            }
            if (PenCleaningSupported)
            {
                PenCleaningButtonTitleText = GetString("CleanPrintheads_Title");
                PenCleaningButtonBodyText = GetString("CleanPrintheads_Body");
            }
            else if (LaserCleaningSupported)
            {
                PenCleaningButtonTitleText = GetString("Clean");
                PenCleaningButtonBodyText = GetString("CleanPrintheads_Body");
            }
            MaintenanceNotSupportedText = GetString("FeatureNotAvailable/Text");
        }
        /// <summary>
        /// Resets the calibration flag, then answers from the capability list. Calibration is
        /// supported only when the list holds InternalPrintPageType.Calibration, so a null list
        /// from the device leaves it unsupported.
        /// </summary>
        private async Task CheckCalibrationSupport()
        {
            _logger.LogEnter(nameof(CheckCalibrationSupport));
            _calibrationSupported = false;
            if (_internalPrintCapabilitiesList == null)
            {
                _internalPrintCapabilitiesList = await _currentDeviceManager.DeviceOperationService.GetInternalPrintCapabilities(_currentDeviceManager.SelectedItem);
            }
            if (_internalPrintCapabilitiesList != null)
            {
                _calibrationSupported = _internalPrintCapabilitiesList.Contains(InternalPrintPageType.Calibration);
            }
        }
        /// <summary>
        /// Cleaning needs CleaningLevelOne in the capability list; with CleaningPage also listed,
        /// it is pen cleaning. Without CleaningPage, calibration support means laser cleaning.
        /// Otherwise the device is asked whether all print jobs are idle: true gives pen cleaning
        /// and false gives laser cleaning. Example: {CleaningLevelOne, Calibration} gives laser,
        /// {CleaningLevelOne, CleaningPage} gives pen, and {CleaningPage} alone gives neither. Both
        /// flags are reset first, so a later session cannot keep an earlier result.
        /// </summary>
        private async Task CheckPenCleaningSupport()
        {
            _laserCleaningSupported = false;
            _penCleaningSupported = false;
            if (_internalPrintCapabilitiesList == null)
            {
                _internalPrintCapabilitiesList = await _currentDeviceManager.DeviceOperationService.GetInternalPrintCapabilities(_currentDeviceManager.SelectedItem);
            }
            if (_internalPrintCapabilitiesList != null)
            {
                if (_internalPrintCapabilitiesList.Contains(InternalPrintPageType.CleaningLevelOne))
                {
                    if (!_internalPrintCapabilitiesList.Contains(InternalPrintPageType.CleaningPage))
                    {
                        if (CalibrationSupported)
                        {
                            _laserCleaningSupported = true;
                        }
                        else if ((await _currentDeviceManager.DeviceOperationService.AreAllJobsInJobCategoryIdle(_currentDeviceManager.SelectedItem, FWJobCategory.Print, value =>
                        {
                        })))
                        {
                            _penCleaningSupported = true;
                        }
                        else
                        {
                            _laserCleaningSupported = true;
                        }
                    }
                    else
                    {
                        _penCleaningSupported = true;
                    }
                }
            }
        }

        /// <summary>
        /// Alignment counts as supported only when the device's calibration state is not Idle and
        /// its mode is Auto, SemiAuto or Manual. Example: mode Manual with state Idle gives false.
        /// _alignmentMode keeps the reported mode either way, and PerformPenAlignment reads it
        /// later.
        /// </summary>
        private async Task CheckPenAlignmentSupport()
        {
            _alignmentMode = PenAlignmentMode.NotSupported;
            _alignmentMode = await _currentDeviceManager.DeviceOperationService.GetPenAlignmentMode(_currentDeviceManager.SelectedItem);
            if (await _currentDeviceManager.DeviceOperationService.GetCalibrationState(_currentDeviceManager.SelectedItem) != PenCalibrationState.Idle)
            {
                if (_alignmentMode == PenAlignmentMode.Auto || _alignmentMode == PenAlignmentMode.SemiAuto || _alignmentMode == PenAlignmentMode.Manual)
                {
                    PenAlignmentSupported = true;
                }
                else
                {
                    PenAlignmentSupported = false;
                }
            }
            else
            {
                PenAlignmentSupported = false;
            }
        }

        /// <summary>
        /// Sets the progress title and body for each operation. Semi-auto alignment uses printing
        /// to choose between printing and scanning texts. Pen cleaning uses it to choose between a
        /// printing body and a cleaning body, and the other types ignore it. Undefined leaves the
        /// texts unchanged.
        /// </summary>
        private void SetProgressStrings(bool printing)
        {
            switch (_currentMaintenanceType)
            {
                case MaintenanceType.AutoAlignment:
                    InfoMessageTitle = GetString("AlignmentProgress_Title");
                    InfoMessageBody = GetString("AutoAlignmentProgress_Body");
                    break;
                case MaintenanceType.SemiAutoAlignment:
                    if (printing)
                    {
                        InfoMessageTitle = GetString("Printing");
                        InfoMessageBody = GetString("PrintingPage");
                    }
                    else
                    {
                        InfoMessageTitle = GetString("Scanning");
                        InfoMessageBody = GetString("ScanningPage");
                    }
                    break;
                case MaintenanceType.ManualAlignment:
                    InfoMessageTitle = GetString("Printing");
                    InfoMessageBody = GetString("PrintingPage");
                    break;
                case MaintenanceType.Calibration:
                    InfoMessageTitle = GetString("CalibratePrinter_Title");
                    InfoMessageBody = GetString("CalibrationInProgress_Body");
                    break;
                case MaintenanceType.PenCleaning:
                    InfoMessageTitle = GetString("CleaningProgress_Title");
                    if(printing)
                    {
                        InfoMessageBody = GetString("Printing_InProgress");
                    }
                    else
                    {
                        InfoMessageBody = GetString("CleaningProgress_Body");
                    }
                    break;
                case MaintenanceType.LaserCleaning:
                    InfoMessageTitle = GetString("CleaningProgress_Title");
                    InfoMessageBody = GetString("CleaningProgress_Body");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the completion texts. All three alignment modes share one pair, and both cleanings
        /// share another.
        /// </summary>
        private void SetJobFinishedStrings()
        {
            switch (_currentMaintenanceType)
            {
                case MaintenanceType.AutoAlignment:
                case MaintenanceType.SemiAutoAlignment:
                case MaintenanceType.ManualAlignment:
                    InfoMessageTitle = GetString("AlignmentComplete_Title");
                    InfoMessageBody = GetString("AlignmentComplete_Body");
                    break;
                case MaintenanceType.Calibration:
                    InfoMessageTitle = GetString("CalibrationComplete_Title");
                    InfoMessageBody = GetString("CalibrationComplete_Body");
                    break;
                case MaintenanceType.PenCleaning:
                    InfoMessageTitle = GetString("CleaningComplete_Title");
                    InfoMessageBody = GetString("CleaningComplete_Body");
                    break;
                case MaintenanceType.LaserCleaning:
                    InfoMessageTitle = GetString("CleaningComplete_Title");
                    InfoMessageBody = GetString("CleaningComplete_Body");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rows without choices need no selection. A row with choices but a null selection, or an
        /// empty EnglishString, fails the check at once, and nothing is copied. Example: three rows
        /// where only the second has choices and none is selected gives false.
        /// </summary>
        public bool AllManualPatternsSelected()
        {
            foreach (RowPatternsItem rowPatternsItem in AllRowsSource)
            {
                if (rowPatternsItem.ChoicesList != null && rowPatternsItem.ChoicesList.Count > 0)
                {
                    if (rowPatternsItem.UserSelection == null || string.IsNullOrEmpty(rowPatternsItem.UserSelection.EnglishString))
                    {
                        return false;
                    }
                }
            }
            //fill up ManualPatterns member with the user selections from all rows source
            if (ManualPatterns != null && ManualPatterns.Count == AllRowsSource.Count)
            {
                // Copying is by index. This lines up because CopyManualPatterns builds
                // AllRowsSource in ManualPatterns order. When the counts differ, the selections
                // are not copied, yet the method still returns true.
                for (int i = 0; i < ManualPatterns.Count; i++)
                {
                    ManualPatterns[i].UserSelection = AllRowsSource[i].UserSelection;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds AllRowsSource on the UI thread from ManualPatterns, one item per row in the
        /// same order. With a null or empty ManualPatterns, or a null AllRowsSource, the current
        /// rows stay as they are.
        /// </summary>
        public async Task CopyManualPatterns()
        {
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                if (ManualPatterns != null && ManualPatterns.Count > 0 && AllRowsSource != null)
                {
                    AllRowsSource.Clear();
                    foreach (RowPatterns rowPatterns in ManualPatterns)
                    {   
                        RowPatternsItem tempPatternsItem = new RowPatternsItem();
                        
                        tempPatternsItem.PatternId = rowPatterns.PatternId;
                        // The row label is the first character of the first choice's English
                        // identifier, taken only when that identifier is longer than one
                        // character. Example: "A12" gives "A", while a one-character identifier
                        // leaves RowLabel unset. Each row needs at least one choice, since
                        // ChoicesList[0] is read.
                        if (rowPatterns.ChoicesList[0] != null && !string.IsNullOrEmpty(rowPatterns.ChoicesList[0].Identifier.EnglishString))
                        {
                            string iden = rowPatterns.ChoicesList[0].Identifier.EnglishString;
                            if (iden.Length > 1)
                            {
                                tempPatternsItem.RowLabel = iden.Remove(1);
                            }
                        }

                        foreach (PatternChoice choice in rowPatterns.ChoicesList)
                        {
                            tempPatternsItem.ChoicesList.Add(choice.Identifier);
                        }
                        AllRowsSource.Add(tempPatternsItem);
                    }
                }
            });
        }
        /// <summary>
        /// Shows a close-only error directly, without the UI thread call and without the check that
        /// DisplayErrorDialog makes, so it replaces any error already on screen. OnAlign, OnClean
        /// and ConnectDevice use it for an offline device, together with _performGoBack.
        /// </summary>
        private void DisplayError(String title, String errorMsg)
        {
            CloseText = _resourceInstance.GetString("Close");
            ShowErrorCloseButton = true;
            ErrorTitle = title;
            ErrorMessage = errorMsg;
            ShowErrorCancelButton = false;
            ShowErrorRetryButton = false;
            ShowErrorDialog = true;
            WaitingForData = false;
        }
        #endregion
    }
}
