/*
 * Types for the printer maintenance screen: the kinds of maintenance (three forms of alignment,
 * pen or laser cleaning, calibration), the dialog buttons, the cleaning levels, the states a
 * maintenance run moves through, and the view model contract. The view model shows information,
 * error, clean level, semi-auto and manual alignment dialogs, each with a Display and a Hide
 * method and its own button handlers. PerformAlignmentOrCalibration and PerformCleaning hand it an
 * IMaintenanceHelper, whose CurrentState holds a MaintenanceState.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.CoreVm;
using System;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;


namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
    [Flags]
    public enum ButtonType
    {
        /// <summary>
        /// Unknown is zero, so it is the value of a ButtonType that was never set.
        /// </summary>
        Unknown = 0,
        Close = 1,
        Cancel = 2,
        Back = 3,
        Retry = 4,
        Next = 5,
        Exit = 6,
        PrintAlignmentPage = 7,
        ScanAlignmentPage = 8,
    }

    public enum CleanPenLevel
    {
        /// <summary>
        /// CplFirst is the first member and so the default value; Undefined comes last, so an unset
        /// CleanPenLevel reads as CplFirst, not Undefined.
        /// </summary>
        CplFirst,
        CplSecond,
        CplThird,
        Undefined
    }

    public enum MaintenanceType
    {
        /// <summary>
        /// AutoAlignment is the default of an unset MaintenanceType; Undefined is last and must be
        /// set explicitly.
        /// </summary>
        AutoAlignment,
        SemiAutoAlignment,
        ManualAlignment,
        PenCleaning,
        LaserCleaning,
        Calibration,
		Undefined
    }
    
	public interface IProductMaintenanceViewModel
	{
		bool WaitingForData { get; set; }
		SmartAppDeviceDataContract CurrentDevice { get; }
		string InfoMessageTitle { get; set; }
		string InfoMessageBody { get; set; }
		string CancelText { get; set; }
		string RetryText { get; set; }
		bool ShowCancelButton { get; set; }
		bool ShowErrorRetryButton { get; set; }
		bool ShowErrorCloseButton { get; set; }
		string CloseText { get; set; }
		bool ShowCloseButton { get; set; }
		bool ShowProgress { get; set; }
		bool ShowPenCleaningButton { get; set; }
		bool ShowAlignmentButton { get; set; }
		bool ShowInfoDialog { get; set; }
		bool ShowErrorDialog { get; set; }
		string ErrorMessage { get; set; }
		string ErrorTitle { get; set; }
		string ErrorCloseButtonText { get; set; }
		bool ShowErrorCancelButton { get; set; }
		bool ShowMaintenanceOperationsNotSupported { get; set; }
		MaintenanceType CurrentMaintenanceType { get; set; }
		bool PenAlignmentSupported { get; set; }
		bool CalibrationSupported { get; set; }
		bool PenCleaningSupported { get; set; }
		bool LaserCleaningSupported { get; set; }
		bool ShowCleanLevelDialog { get; set; }

        // Clean Level Dialog Strings
        string CleanLevelTitleText { get; set; }
		string CleanLevelText1 { get; set; }
		string CleanLevelText2 { get; set; }
		string CleanLevelButtonLevelText { get; set; }
		string CleanLevelButtonDoneText { get; set; }
		
		List<RowPatterns> ManualPatterns { get; set; }
        /// <summary>
        /// The shell title bar is optional, so callers may call Initialize with no argument.
        /// </summary>
        void Initialize(IShellTitleBar shellTitleBar = null);
		Task CheckDeviceFeaturesSupport();
		/// <summary>
		/// Both Perform methods take the IMaintenanceHelper from the caller; that helper carries
		/// CurrentState, CurrentError and the job and session URIs of the run.
		/// </summary>
		Task PerformAlignmentOrCalibration(IMaintenanceHelper helper);
		Task PerformCleaning(IMaintenanceHelper maintenanceHelper);

		string      GetString(string id);

        void        InformationDialogButtonHandler(ButtonType buttonType);
        void        ErrorDialogCancelButtonHandler();
        void        ErrorDialogCloseButtonHandler();
        void        ErrorDialogRetryButtonHandler();
        void        CleanLevelDialogLevelButtonHandler();
        void        CleanLevelDialogDoneButtonHandler();
        void        SemiAutoLevelDialogLevelButtonHandler();
        void        SemiAutoLevelDialogNextOrExitButtonHandler();
        void        SemiAutoLevelDialogBackButtonHandler();
        void        ManualAlignmentChoicesDialogDoneButtonHandler();
        void        ManualAlignmentChoicesDialogExitButtonHandler();
        void        ScanErrorDialogBackButtonHandler();

        Task        CopyManualPatterns();
		Task        DisplayCleanLevelDialog(InternalPrintPageType currentCleaningLevel);
		/// <summary>
		/// isSpinnerVisible and printJobUri come with each call; showPenReplacementMessage stays
		/// off unless a caller asks for it.
		/// </summary>
		Task        DisplayInformationDialog(bool isSpinnerVisible, string printJobUri, bool showPenReplacementMessage = false);
		Task        DisplayScanErrorDialog();
		Task        DisplaySemiAutoDialog(PenCalibrationState currentSemiAutoLevel);
		Task        DisplayManualAlignmentChoicesDialog(List<RowPatterns> manualPatterns);
		/// <summary>
		/// Two overloads: one takes the title as text, the other an IDeviceStatus in its place;
		/// both also take the message, a ButtonType and the job URI.
		/// </summary>
		Task        DisplayErrorDialog(string errorTitle, string errorMsg, ButtonType buttons, string currentJobUri);
		Task        DisplayErrorDialog(IDeviceStatus status, string errorMsg, ButtonType buttons, string currentJobUri);
		bool        AllManualPatternsSelected();
		/// <summary>
		/// GetErrorString has one form for a bare StatusType, the type
		/// IMaintenanceHelper.CurrentError holds, and one for a whole IDeviceStatus.
		/// </summary>
		string      GetErrorString(StatusType errorStatus);
		string      GetErrorString(IDeviceStatus status);
		/// <summary>
		/// withAnimation defaults to true; the view model takes it as callDisableNav. Pass false when
		/// another dialog is about to be shown right away, so navigation is not toggled in between.
		/// </summary>
		Task        HideInformationDialog(bool withAnimation = true);
		Task        HideErrorDialog(bool withAnimation = true);
		/// <summary>
		/// Unlike the information and error dialogs, this parameter is named callDisableNav
		/// directly; it also defaults to true.
		/// </summary>
		Task        HideCleanLevelDialog(bool callDisableNav = true);
		Task        HideSemiAutoLevelDialog();
		Task        HideScanErrorDialog();
        Task        HideManualAlignmentChoicesDialog(bool callDisableNav = true);
    }

    /// <summary>
    /// StartPenAlingnmentPage is the first member and so the default of an unset MaintenanceState;
    /// Unknown and ErrorState sit at the end. The group comments sort the states, but the order of
    /// members sets no sequence of steps by itself.
    /// </summary>
    public enum MaintenanceState
	{
		// alignment states
		StartPenAlingnmentPage,
		StartMonitorJob,
		WaitingOnJobDone,
		AlignmentPagePrintingError,
		StartAlignmentFailGetStatus,
		CheckPenAlignmentCalibrationState,
		AnotherCalibrationInProgress,
		StartLaserCalibration,
		WaitingOnCalibrationStateChange,
        // semi auto states
        PromptForSemiAutoPrint,
		StartPrintAlingmentPage,
		StartScanAlingmentPage,
		PromptForSemiAutoScan,
		TransitionToPromptForSemiAutoPrint,
		TransitionToPromptForSemiAutoScan,
		FailDisplayScanError,
		DoneSemiAuto,
		ExitSemiAuto,
		// support manual setting
		TransitionToManualPatternsPrint,
		StartManualPatternsPrint,
		TransitionToChoosePatternPrompt,
		PromptForPatternChoices,
        RePromptForPatternChoices,
        TransitionToSetManualPattern,
		ManualAlignmentFailed,
		DoneManual,
		ExitManual,
		// clean states
		FrontPanelPrompt,
		StartCleaning,
		StartMonitorPrintPage,
		PrintingPenCleanigPage,
		InitiateCleanningLevel,
		InitiateCleanningLevelVerification,
		PromptForNextCleaningLevel,
		FrontPanelInterventionNeeded,
		DoneCleaning,
		ExitCleaning,
		// general statuses
		DisplayStatusError,
		CheckDeviceStatus,
		CheckDeviceState,
		PrinterBusy,
		WaitingOnJobDisplayError,
		FailPrinterOffLine,
		FailGetDeviceStatus,
		FailDisplayError,
		WaitingOnJobGetDeviceStatus,
		SuccessMonitorStatusUntilErrorOrDone,
		UserCancel,
		Done,
		Exit,
		ErrorState,
		Unknown		
	}
}
