/*
 * Drives the semi-automatic pen alignment as two polled state machines that share the base
 * helper's CurrentState, CurrentError, CurrentJobUri and CurrentSessionUri. Run first checks that
 * no other calibration is active and that the device status is OK. It then prompts for the print
 * level, runs it through RunOneLevel, prompts for the scan level and runs that too, ending in a
 * done dialog or in ExitSemiAuto. RunOneLevel starts or continues the calibration job for one
 * level, polls the calibration and job state, and maps the outcome to dialogs or to a true/false
 * result. Several states only show a dialog and keep their state, so the loops move on from them
 * only when CurrentState is changed outside these methods.
 */
namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
    using System;
    using System.Threading.Tasks;
    using Definitions = IXVEVO.Jarvis.DeviceSvcs.Definitions;

    public class PenAlignmentSemiAutoHelper : MaintenanceBaseHelper, IMaintenanceHelper
    {
        /// <summary>
        /// View model that shows and hides every dialog used by both state machines and supplies
        /// strings; the constructor rejects null.
        /// </summary>
        private readonly IProductMaintenanceViewModel _pmVm;
        /// <summary>
        /// The same print service that is handed to the base constructor, kept here as well; the
        /// constructor rejects null.
        /// </summary>
        private readonly IXVEVO.Jarvis.DeviceSvcs.Services.IInternalPrintService _intPrintServiceProvider;

        /// <summary>
        /// constructor: pass it all the information it needs
        /// </summary>
        /// <param name="pmVm">Product Maintenance View Model.</param>
        /// <param name="resourceInstance">String File.</param>
        /// <param name="deviceManager">Device Manager.</param>
        /// <param name="intPrintServiceProvider">Internal print service provider.</param>
        /// <param name="status">Display error information.</param>
        /// <param name="logger">Logger.</param>
        public PenAlignmentSemiAutoHelper(IProductMaintenanceViewModel pmVm,
                             HPResourceInstance.Abstractions.IResourceInstance resourceInstance,
                             IXVEVO.Jarvis.DeviceSvcs.IDeviceManager deviceManager,
                             IXVEVO.Jarvis.DeviceSvcs.Services.IInternalPrintService intPrintServiceProvider,
                             IXVEVO.Jarvis.DeviceSvcs.IDeviceStatus status,
                             Jarvis.Logger.ILogHelper logger = null)
            : base(resourceInstance, deviceManager, intPrintServiceProvider, status, logger)
        {
            // The base constructor has already run when these checks happen, so a null argument
            // still reaches the base class before the exception is thrown.
            if (null == pmVm)
            {
                throw new ArgumentNullException("pmVm");
            }
            _pmVm = pmVm;
            if (null == intPrintServiceProvider)
            {
                throw new ArgumentNullException("intPrintServiceProvider");
            }
            _intPrintServiceProvider = intPrintServiceProvider;
            // Both start at OK, so a new helper reports no error before any status query has run.
            CurrentError = Definitions.StatusType.OK;
            CurrentStatus = Definitions.StatusType.OK;
        }

        /// <summary>
        /// Semi Auto Pen Alignment logic state machine.
        /// </summary>
        /// <returns>The void task.</returns>
        public async Task Run()
        {
            // Every call restarts from the calibration-state check, whatever state an earlier run
            // left behind.
            PreviousState = MaintenanceState.Unknown;
            CurrentState = MaintenanceState.CheckPenAlignmentCalibrationState;

            // Only ExitSemiAuto clears this flag, so every way out of Run goes through that case's
            // dialog cleanup and job cancel.
            bool running = true;
            while (running)
            {
                // Declared anew on each pass and assigned only in the two prompt states, which
                // pass it to DisplaySemiAutoDialog to say which level the prompt is for.
                Jarvis.DeviceSvcs.Definitions.PenCalibrationState currentSemiAutoLevel;

                switch (CurrentState)
                {
                    //
                    // top level
                    //
                    case MaintenanceState.CheckPenAlignmentCalibrationState:
                        var penCalibrationState = await DeviceManager.DeviceOperationService.GetCalibrationState(Device);
                        // A pen or scan level already under way on the device blocks a new
                        // alignment; any other calibration state, Off included, lets the run go on
                        // to the status check.
                        if (penCalibrationState == Definitions.PenCalibrationState.PenInProgress ||
                            penCalibrationState == Definitions.PenCalibrationState.ScanInProgress)
                        {
                            CurrentState = MaintenanceState.AnotherCalibrationInProgress;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.CheckDeviceStatus;
                        }
                        break;
                    case MaintenanceState.AnotherCalibrationInProgress:
                        // The state is left unchanged, so this error dialog is requested again on
                        // each pass until CurrentState is set elsewhere.
                        await _pmVm.DisplayErrorDialog(_pmVm.GetString("AlignmentProgress_Title"), ResourceInstance.GetString("AlignmentError_AnotherAlignmentInProgress"), ButtonType.Back, CurrentJobUri);
                        break;
                    case MaintenanceState.CheckDeviceStatus:
                        // Any error dialog still open is hidden before the status is queried
                        // again.
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        await GetDeviceStatus();
                        // The branch reads CurrentError after the status query, not the bool that
                        // GetDeviceStatus returns.
                        if (CurrentError == Jarvis.DeviceSvcs.Definitions.StatusType.OK)
                        {
                            CurrentState = MaintenanceState.PromptForSemiAutoPrint;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.DisplayStatusError;
                        }
                        break;
                    case MaintenanceState.DisplayStatusError:
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        // don't change state, stay here until we can continue
                        break;
                    // Transition states clear any error dialog and level dialog first, then hand
                    // over to the prompt state, which only shows the prompt.
                    case MaintenanceState.TransitionToPromptForSemiAutoPrint:
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        await _pmVm.HideSemiAutoLevelDialog();
                        CurrentState = MaintenanceState.PromptForSemiAutoPrint;
                        break;
                    // Stays here showing the print prompt; no case in this loop sets
                    // StartPrintAlingmentPage, so it is reached only when CurrentState is changed
                    // outside.
                    case MaintenanceState.PromptForSemiAutoPrint:
                        currentSemiAutoLevel = Definitions.PenCalibrationState.PenInProgress;
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        await _pmVm.DisplaySemiAutoDialog(currentSemiAutoLevel);
                        break;
                    case MaintenanceState.StartPrintAlingmentPage:
                        await _pmVm.HideSemiAutoLevelDialog();
                        // RunOneLevel resets CurrentState for its own loop; the state is
                        // reassigned right after it returns, so its final Done or Exit value never
                        // reaches this switch.
                        var succeeded = await RunOneLevel(Definitions.PenCalibrationState.PenInProgress);
                        if (succeeded)
                        {
                            CurrentState = MaintenanceState.PromptForSemiAutoScan;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.ExitSemiAuto;
                        }
                        break;
                    case MaintenanceState.TransitionToPromptForSemiAutoScan:
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        await _pmVm.HideSemiAutoLevelDialog();
                        CurrentState = MaintenanceState.PromptForSemiAutoScan;
                        break;
                    case MaintenanceState.PromptForSemiAutoScan:
                        currentSemiAutoLevel = Definitions.PenCalibrationState.ScanInProgress;
                        // If the device already reports ScanInProgress, the prompt is skipped and
                        // the scan level starts at once; otherwise the prompt is shown and the
                        // state is kept.
                        var state = await DeviceManager.DeviceOperationService.GetCalibrationState(Device);
                        if (state == Definitions.PenCalibrationState.ScanInProgress)
                        {
                            CurrentState = MaintenanceState.StartScanAlingmentPage;
                        }
                        else
                        {
                            await _pmVm.DisplaySemiAutoDialog(currentSemiAutoLevel);
                        }
                        break;
                    case MaintenanceState.StartScanAlingmentPage:
                        await _pmVm.HideSemiAutoLevelDialog();
                        succeeded = await RunOneLevel(Definitions.PenCalibrationState.ScanInProgress);
                        if (succeeded)
                        {
                            CurrentState = MaintenanceState.DoneSemiAuto;
                        }
                        else
                        {
                            // ErrDeviceNotAvailable is what RunOneLevel sets when the scan reports
                            // Paused, so that case goes back to the scan prompt instead of ending
                            // the alignment; any other failure exits.
                            if (CurrentError == Definitions.StatusType.ErrDeviceNotAvailable)
                            {
                                CurrentState = MaintenanceState.TransitionToPromptForSemiAutoScan;
                            }
                            else
                            {
                                CurrentState = MaintenanceState.ExitSemiAuto;
                            }
                        }
                        break;
                    case MaintenanceState.DoneSemiAuto:
                        await _pmVm.HideSemiAutoLevelDialog();
                        // The done dialog is shown without a spinner and the state is kept, so the
                        // loop asks for it again until CurrentState is changed elsewhere.
                        await _pmVm.DisplayInformationDialog(false, CurrentJobUri);
                        break;
                    case MaintenanceState.ExitSemiAuto:
                        // Every dialog that either state machine may have opened is hidden before
                        // leaving.
                        await _pmVm.HideScanErrorDialog();
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        await _pmVm.HideSemiAutoLevelDialog();
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        // The job is canceled only when a URI is set; CurrentJobUri itself is not
                        // cleared here.
                        if (!string.IsNullOrEmpty(CurrentJobUri))
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(Device, CurrentJobUri);
                        }
                        running = false;
                        break;
                    // These states do nothing here. A state with no case at all also falls through
                    // the switch, and the loop simply runs again.
                    case MaintenanceState.StartLaserCalibration:
                    case MaintenanceState.WaitingOnCalibrationStateChange:
                    case MaintenanceState.FailDisplayScanError:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs logic to print alignment page and wait for scan.
        /// </summary>
        /// <returns>The void task.</returns>
        public async Task<bool> RunOneLevel(Definitions.PenCalibrationState calibrationState)
        {
            // Becomes true only in the Done state; every other way out returns false.
            bool succeeded = false;

            bool running = true;

            PreviousState = MaintenanceState.Unknown;
            // Both the print level and the scan level start from this state.
            CurrentState = MaintenanceState.StartPenAlingnmentPage;

            // Records which level was actually started. It stays Unknown until a job URI exists,
            // and the calibration-change check compares against it.
            var startCalibrationState = Definitions.PenCalibrationState.Unknown;

            while (running)
            {
                switch (CurrentState)
                {
                    case MaintenanceState.StartPenAlingnmentPage:
                        // With no job yet, SetCalibrationState starts one, and its return value
                        // becomes the job URI.
                        if (string.IsNullOrEmpty(CurrentJobUri))
                        {
                            try
                            {
                                CurrentJobUri = await DeviceManager.DeviceOperationService.SetCalibrationState(Device, calibrationState, CurrentSessionUri);
                            }
                            catch (OperationCanceledException e)
                            {
                                // A canceled request is logged and swallowed; CurrentJobUri then
                                // stays empty, and the check below routes to FailGetDeviceStatus.
                                Logger?.LogException("", e);
                            }
                        }
                        else
                        {
                            // supposed printing job uri; job may still be in session if printing
                            _ = await DeviceManager.DeviceOperationService.GetJobState(Device, CurrentJobUri, (string value) =>
                                {
                                    CurrentSessionUri = value;
                                });

                            // The callback above refreshes CurrentSessionUri from the existing
                            // job, so the level change is sent with that session. The return value
                            // is discarded here and the known job URI is kept.
                            try
                            {
                                await DeviceManager.DeviceOperationService.SetCalibrationState(Device, calibrationState, CurrentSessionUri);
                            }
                            catch (OperationCanceledException e)
                            {
                                Logger?.LogException("", e);
                            }
                        }

                        // An empty URI here means the start request failed or was canceled.
                        if (string.IsNullOrEmpty(CurrentJobUri))
                        {
                            CurrentState = MaintenanceState.FailGetDeviceStatus;
                        }
                        else
                        {
                            startCalibrationState = calibrationState;

                            await _pmVm.HideErrorDialog(withAnimation: true);
                            CurrentState = MaintenanceState.WaitingOnJobDone;
                        }
                        break;
                    case MaintenanceState.WaitingOnJobDone:
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        // Only the print level shows the pen replacement message in the spinner
                        // dialog.
                        if (calibrationState == Jarvis.DeviceSvcs.Definitions.PenCalibrationState.PenInProgress)
                        {
                            await _pmVm.DisplayInformationDialog(isSpinnerVisible: true, printJobUri: CurrentJobUri, showPenReplacementMessage: true);
                        }
                        else
                        {
                            await _pmVm.DisplayInformationDialog(isSpinnerVisible: true, printJobUri: CurrentJobUri, showPenReplacementMessage: false);
                        }
                        CurrentState = MaintenanceState.WaitingOnCalibrationStateChange;
                        break;
                    case MaintenanceState.WaitingOnCalibrationStateChange:
                        // Calibration state is read before job state, and both are polled again on
                        // every pass while nothing changes.
                        var currentCalibrationState = await DeviceManager.DeviceOperationService.GetCalibrationState(Device);
                        {
                            Jarvis.DeviceSvcs.Definitions.FWJobState state =
                                await DeviceManager.DeviceOperationService.GetJobState(Device, CurrentJobUri, (string value) =>
                                {
                                    CurrentSessionUri = value;
                                });

                            bool jobError = false;
                            switch (state)
                            {
                                case Definitions.FWJobState.Completed:
                                case Definitions.FWJobState.Canceled:
                                    // A completed or canceled job clears the session URI; whether
                                    // the wait ends then depends on the calibration state below.
                                    CurrentSessionUri = null;
                                    break;
                                case Definitions.FWJobState.Error:
                                case Definitions.FWJobState.ResourceUnavailable:
                                    // jobError keeps the calibration check below from overwriting
                                    // this error route.
                                    jobError = true;
                                    CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                                    break;
                                case Definitions.FWJobState.ExecutionInProgress:
                                    break;
                            }

                            // An unchanged calibration state with no job error leaves CurrentState
                            // as it is, so the loop polls again. Example: a print level started at
                            // PenInProgress that now reads ScanReady goes to Done.
                            if (currentCalibrationState != startCalibrationState && !jobError)
                            {
                                // transition done while printing!

                                if (startCalibrationState == Definitions.PenCalibrationState.PenInProgress)
                                {
                                    switch (currentCalibrationState)
                                    {
                                        // this is how the pen alignment prints finishes when printing completes
                                        case Jarvis.DeviceSvcs.Definitions.PenCalibrationState.Off:
                                        case Jarvis.DeviceSvcs.Definitions.PenCalibrationState.ScanReady:
                                        case Jarvis.DeviceSvcs.Definitions.PenCalibrationState.PenCalibratedReadyToScan:
                                        // this happens when print job get canceled
                                        case Jarvis.DeviceSvcs.Definitions.PenCalibrationState.WaitingOnReinsertAfterPrint:
                                            CurrentState = MaintenanceState.Done;
                                            break;
                                        default:
                                            // Any other new calibration state during printing
                                            // sends the loop to a device status check and an error
                                            // dialog.
                                            CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                                            break;
                                    }
                                }
                                else if (startCalibrationState == Definitions.PenCalibrationState.ScanInProgress)
                                {
                                    switch (currentCalibrationState)
                                    {
                                        // this is how the pen alignment scan finish when scan is done
                                        case Definitions.PenCalibrationState.Off:
                                        case Definitions.PenCalibrationState.WaitingOnReinsertAfterPrint:
                                            CurrentState = MaintenanceState.Done;
                                            break;
                                        case Definitions.PenCalibrationState.Paused:
                                            // The CurrentError set here is what lets Run send the
                                            // user back to the scan prompt after this method
                                            // returns false.
                                            CurrentError = Definitions.StatusType.ErrDeviceNotAvailable;
                                            CurrentState = MaintenanceState.FailDisplayScanError;
                                            break;
                                        default:
                                            CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                    // No transition in this method leads here. When CurrentState is set to it from
                    // outside, a successful status query restarts the level at
                    // StartPenAlingnmentPage.
                    case MaintenanceState.CheckDeviceStatus:
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        if (!await GetDeviceStatus())
                        {
                            CurrentState = MaintenanceState.FailGetDeviceStatus;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.StartPenAlingnmentPage;
                        }
                        break;
                    case MaintenanceState.UserCancel:
                        // UserCancel is also never set in this method. Clearing CurrentJobUri
                        // after the cancel makes a later StartPenAlingnmentPage start a new job.
                        if (CurrentJobUri != null)
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(Device, CurrentJobUri);
                            CurrentJobUri = null;
                        }
                        CurrentState = MaintenanceState.Exit;
                        break;
                    // Shows the scan error and keeps the state; the loop stays here until
                    // CurrentState is changed elsewhere.
                    case MaintenanceState.FailDisplayScanError:
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.DisplayScanErrorDialog();
                        break;
                    case MaintenanceState.FailDisplayError:
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    // Shows the same dialog as FailDisplayError and likewise keeps the state.
                    case MaintenanceState.WaitingOnJobDisplayError:
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.WaitingOnJobGetDeviceStatus:
                        // A failed status query is treated as the printer being offline; otherwise
                        // the reported Status is shown through WaitingOnJobDisplayError.
                        if (!await GetDeviceStatus())
                        {
                            CurrentState = MaintenanceState.FailPrinterOffLine;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.WaitingOnJobDisplayError;
                        }
                        break;
                    case MaintenanceState.FailGetDeviceStatus:
                        // Same split as above, except that a successful query leads to
                        // FailDisplayError.
                        if (!await GetDeviceStatus())
                        {
                            CurrentState = MaintenanceState.FailPrinterOffLine;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.FailDisplayError;
                        }
                        break;
                    case MaintenanceState.FailPrinterOffLine:
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.DisplayErrorDialog(_pmVm.GetErrorString(Definitions.StatusType.StatusOffline), ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    // Done and Exit are the only cases that stop this loop; Exit leaves succeeded
                    // false.
                    case MaintenanceState.Done:
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        succeeded = true;
                        running = false;
                        break;
                    case MaintenanceState.Exit:
                        await _pmVm.HideScanErrorDialog();
                        await _pmVm.HideInformationDialog(withAnimation: true);
                        await _pmVm.HideErrorDialog(withAnimation: true);
                        running = false;
                        break;
                }
            }
            return succeeded;
        }
    }
}
