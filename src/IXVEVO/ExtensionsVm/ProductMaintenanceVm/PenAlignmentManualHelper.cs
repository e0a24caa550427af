/*
 * Runs a manual pen alignment as a state loop. It refuses to start while the device reports CLEAN,
 * PRINTHEAD_ALIGNMENT_AUTO or CALIBRATION_COMPLETED; otherwise it checks device status, prints the
 * pattern page, fetches the supported patterns, lets the user pick in a choices dialog and sends
 * the picks back. Printing the page is delegated to RunOneLevel, a nested loop that shares
 * CurrentState, PreviousState, CurrentJobUri and CurrentSessionUri with Run and overwrites
 * CurrentState while it runs, so Run sets its own next state only after RunOneLevel returns. The
 * session URI captured while the page job runs is what GetManualSupportedPatterns and
 * SetManualSelectedPatterns use later. Cases that only show a dialog keep their state; Run ends
 * only through ExitManual, and RunOneLevel only through Done or Exit.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
    public class PenAlignmentManualHelper : MaintenanceBaseHelper, IMaintenanceHelper
    {
        private readonly IProductMaintenanceViewModel _pmVm;
        private readonly IInternalPrintService _intPrintServiceProvider;

        /// <summary>
        /// A null pmVm or intPrintServiceProvider throws ArgumentNullException; the error and
        /// status fields start at NOSTATUS, the no-error value that CheckDeviceStatus compares
        /// against.
        /// </summary>
        public PenAlignmentManualHelper(
            IProductMaintenanceViewModel pmVm,
            IResourceInstance resourceInstance,
            IDeviceManager deviceManager,
            IInternalPrintService intPrintServiceProvider,
            IDeviceStatus status,
            ILogHelper logger = null) 
            : base(resourceInstance, deviceManager, intPrintServiceProvider, status, logger)
        {
            if (pmVm == null)
            {
                throw new ArgumentNullException("pmVm");
            }
            _pmVm = pmVm;
            if (intPrintServiceProvider == null)
            {
                throw new ArgumentNullException("intPrintServiceProvider");
            }
            _intPrintServiceProvider = intPrintServiceProvider;
            CurrentError = StatusType.NOSTATUS;
            CurrentStatus = StatusType.NOSTATUS;
        }
        /// <summary>
        /// Completes only when ExitManual clears running; the outcome reaches the user through
        /// dialogs, not through a return value.
        /// </summary>
        public async Task Run()
        {
            // Resetting PreviousState to Unknown and starting at the calibration check makes each
            // call begin a fresh run, however an earlier one ended.
            PreviousState = MaintenanceState.Unknown;
            CurrentState = MaintenanceState.CheckPenAlignmentCalibrationState;
            bool running = true;
            while (running)
            {
                switch (CurrentState)
                {
                    case MaintenanceState.CheckPenAlignmentCalibrationState:
                        var calibrationState = await DeviceManager.DeviceOperationService.GetCalibrationState(Device);
                        // Any of these three states is treated as another alignment in progress,
                        // so the manual run stops at the in-progress dialog; every other state
                        // continues to the status check.
                        if (   (calibrationState == PenCalibrationState.CLEAN)
                            || (calibrationState == PenCalibrationState.PRINTHEAD_ALIGNMENT_AUTO)
                            || (calibrationState == PenCalibrationState.CALIBRATION_COMPLETED))
                        {
                            CurrentState = MaintenanceState.AnotherCalibrationInProgress;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.CheckDeviceStatus;
                        }
                        break;
                    case MaintenanceState.AnotherCalibrationInProgress:
                        await _pmVm.DisplayErrorDialog(_pmVm.GetString("AlignmentProgress_Title"),
                            ResourceInstance.GetString("AlignmentError_AnotherAlignmentInProgress"),
                            ButtonType.Back,
                            CurrentJobUri);
                        break;
                    case MaintenanceState.CheckDeviceStatus:
                        // This case is reached from the first calibration check and again when
                        // fetching or setting patterns fails, and it hides any error dialog before
                        // querying status.
                        await _pmVm.HideErrorDialog();
                        await GetDeviceStatus();
                        if (CurrentError == StatusType.NOSTATUS)
                        {
                            // PreviousState tells the arrivals apart: only when it reads
                            // CheckPenAlignmentCalibrationState does a healthy device go on to
                            // print patterns. A healthy device reached from any other state, for
                            // example after SetManualSelectedPatterns returned false, is reported
                            // as a failed manual alignment.
                            if (PreviousState == MaintenanceState.CheckPenAlignmentCalibrationState)
                            {
                                CurrentState = MaintenanceState.TransitionToManualPatternsPrint;
                            }
                            else
                            {
                                CurrentState = MaintenanceState.ManualAlignmentFailed;
                            }
                        }
                        else
                        {
                            // A device error shows the status text with a fix-and-retry message
                            // and an Exit button; the case keeps its state, so the dialog call
                            // repeats until CurrentState changes elsewhere.
                            CurrentState = MaintenanceState.DisplayStatusError;
                        }
                        break;
                    case MaintenanceState.DisplayStatusError:
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.TransitionToManualPatternsPrint:
                        await _pmVm.HideErrorDialog();
                        CurrentState = MaintenanceState.StartManualPatternsPrint;
                        break;
                    case MaintenanceState.StartManualPatternsPrint:
                        // Passing CLEAN selects the pattern-page job and keeps the session URI
                        // that RunOneLevel records when that job completes. RunOneLevel replaces
                        // CurrentState while it runs, so both branches assign the next state after
                        // it returns: true means its Done case was reached, false that it left
                        // through Exit.
                        if(await RunOneLevel(PenCalibrationState.CLEAN))
                        {
                            CurrentState = MaintenanceState.TransitionToChoosePatternPrompt;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.ExitManual;
                        }
                        break;
                    case MaintenanceState.TransitionToChoosePatternPrompt:
                        await _pmVm.HideErrorDialog();
                        // The callback is the only place in Run that fills _pmVm.ManualPatterns
                        // from the device, and CopyManualPatterns and the choices dialog then work
                        // on that list; a false return goes back to CheckDeviceStatus, where the
                        // previous state decides the outcome.
                        if (await DeviceManager.DeviceOperationService.GetManualSupportedPatterns(Device, CurrentSessionUri, (List) => { _pmVm.ManualPatterns = List; }))
                        {
                            await _pmVm.CopyManualPatterns();
                            CurrentState = MaintenanceState.PromptForPatternChoices;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.CheckDeviceStatus;
                        }
                        break;
                    case MaintenanceState.PromptForPatternChoices:
                        await _pmVm.HideErrorDialog(false);
                        // The choices dialog is shown on each pass while this state holds; nothing
                        // in this method moves on to TransitionToSetManualPattern or
                        // RePromptForPatternChoices.
                        await _pmVm.DisplayManualAlignmentChoicesDialog(_pmVm.ManualPatterns);
                        break;
                    case MaintenanceState.RePromptForPatternChoices:
                        await _pmVm.HideManualAlignmentChoicesDialog(false);
                        // Replaces the choices dialog with a prompt to select a row, using a Close
                        // button rather than Exit or Back.
                        await _pmVm.DisplayErrorDialog(ResourceInstance.GetString("AlignmentChoices_Title"), ResourceInstance.GetString("MakeRowSelection"), ButtonType.Close, CurrentJobUri);
                        break;
                    case MaintenanceState.TransitionToSetManualPattern:
                        await _pmVm.HideErrorDialog(false);
                        await _pmVm.HideManualAlignmentChoicesDialog(false);
                        try
                        {
                            // Sends the current ManualPatterns list with CurrentSessionUri; true
                            // finishes at DoneManual, and false returns to CheckDeviceStatus.
                            if (await DeviceManager.DeviceOperationService.SetManualSelectedPatterns(Device, CurrentSessionUri, _pmVm.ManualPatterns))
                            {
                                CurrentState = MaintenanceState.DoneManual;
                            }
                            else
                            {
                                CurrentState = MaintenanceState.CheckDeviceStatus;
                            }
                        }
                        catch (System.OperationCanceledException ex)
                        {
                            // A cancelled request is only logged; CurrentState stays
                            // TransitionToSetManualPattern, so the next pass hides the dialogs and
                            // sends the selection again.
                            Logger?.LogException("", ex);
                        }
                        break;
                    case MaintenanceState.ManualAlignmentFailed:
                        await _pmVm.DisplayErrorDialog(ResourceInstance.GetString("AlignmentChoices_Title"), ResourceInstance.GetString("AlignmentError_UnableToAlign"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.UserCancel:
                        await _pmVm.HideErrorDialog();
                        // The job is cancelled and the session set back to IDLE only when a job
                        // URI exists; with no job URI, any session URI is left as it is. The
                        // session is cleared to an empty string even when the IDLE request is
                        // cancelled.
                        if (CurrentJobUri != null)
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(Device, CurrentJobUri);
                            CurrentJobUri = null;
                            if (!string.IsNullOrEmpty(CurrentSessionUri))
                            {
                                try
                                {
                                    await DeviceManager.DeviceOperationService.SetCalibrationState(Device, PenCalibrationState.IDLE, CurrentSessionUri);
                                }
                                catch (System.OperationCanceledException ex)
                                {
                                    Logger?.LogException("", ex);
                                }
                                CurrentSessionUri = "";
                            }
                        }
                        CurrentState = MaintenanceState.ExitManual;
                        break;
                    case MaintenanceState.DoneManual:
                        await _pmVm.HideManualAlignmentChoicesDialog(false);
                        await _pmVm.DisplayInformationDialog(false, CurrentJobUri);
                        // Clearing the URI after showing the finished dialog keeps ExitManual,
                        // which cancels any non-empty CurrentJobUri, from cancelling the job that
                        // just succeeded.
                        CurrentJobUri = null;
                        break;
                    case MaintenanceState.ExitManual:
                        // Hides all three dialogs, then cancels any job whose URI is still
                        // recorded; DoneManual and UserCancel clear the URI first, so jobs already
                        // handled there are not cancelled again.
                        await _pmVm.HideManualAlignmentChoicesDialog(true);
                        await _pmVm.HideErrorDialog();
                        await _pmVm.HideInformationDialog();
                        if (!string.IsNullOrEmpty(CurrentJobUri))
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(Device, CurrentJobUri);
                        }
                        running = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Runs one job-driven step of the alignment and returns true only when its Done case is
        /// reached, while Exit returns false. The default PRINTHEAD_ALIGNMENT_MANUAL applies when
        /// no state is passed, and Run passes CLEAN to print the pattern page. It resets the shared
        /// CurrentState and drives it until it returns.
        /// </summary>
        public async Task<bool> RunOneLevel(PenCalibrationState calibrationState = PenCalibrationState.PRINTHEAD_ALIGNMENT_MANUAL)
        {
            bool succeeded = false;
            bool running = true;
            PreviousState = MaintenanceState.Unknown;
            CurrentState = MaintenanceState.StartPenAlingnmentPage;
            // Holds PRINTHEAD_ALIGNMENT_MANUAL until a job URI is obtained, then the requested
            // state; the Done check below compares the device's reported state against it.
            PenCalibrationState startCalibrationState = PenCalibrationState.PRINTHEAD_ALIGNMENT_MANUAL;
            while(running)
            {
                switch (CurrentState)
                {
                    case MaintenanceState.StartPenAlingnmentPage:
                        try
                        {
                            // A job is requested only when no URI is recorded, so an existing
                            // CurrentJobUri is reused; a cancelled request is logged and leaves an
                            // empty URI empty, which routes to FailGetDeviceStatus.
                            if (string.IsNullOrEmpty(CurrentJobUri))
                            {
                                CurrentJobUri = await DeviceManager.DeviceOperationService.SetCalibrationState(Device, calibrationState, CurrentSessionUri);
                            }
                        }
                        catch (System.OperationCanceledException ex)
                        {
                            Logger?.LogException("", ex);
                        }

                        if (string.IsNullOrEmpty(CurrentJobUri))
                        {
                            CurrentState = MaintenanceState.FailGetDeviceStatus;
                        }
                        else
                        {
                            startCalibrationState = calibrationState;
                            await _pmVm.HideErrorDialog();
                            CurrentState = MaintenanceState.WaitingOnJobDone;
                        }
                        break;
                    case MaintenanceState.WaitingOnJobDone:
                        await _pmVm.HideErrorDialog();
                        // The third argument to DisplayInformationDialog is true only for the
                        // CLEAN pattern print; the state then moves straight on to polling, so the
                        // dialog is shown once per job.
                        if(calibrationState == PenCalibrationState.CLEAN)
                        {
                            await _pmVm.DisplayInformationDialog(true, CurrentJobUri, true);
                        }
                        else
                        {
                            await _pmVm.DisplayInformationDialog(true, CurrentJobUri, false);
                        }
                        CurrentState = MaintenanceState.WaitingOnCalibrationStateChange;
                        break;
                    case MaintenanceState.WaitingOnCalibrationStateChange:
                        // The calibration state is read before the job state, and both are queried
                        // again on each pass while this state holds.
                        PenCalibrationState currentCalibrationState = await DeviceManager.DeviceOperationService.GetCalibrationState(Device);
                        // The callback records the session URI that the job reports, so later
                        // calls can use it. A COMPLETED job clears it straight afterwards, except
                        // for the CLEAN pattern print, whose session is still needed.
                        FWJobState jstate = await DeviceManager.DeviceOperationService.GetJobState(Device, CurrentJobUri, (string value) => { CurrentSessionUri = value; });
                        bool jobFailed = false;
                        switch (jstate)
                        {
                            case IXVEVO.Jarvis.DeviceSvcs.Definitions.FWJobState.COMPLETED:
                                if (calibrationState != PenCalibrationState.CLEAN)
                                {
                                    CurrentSessionUri = null;
                                }
                                break;
                            // A stopped or aborted job marks the run failed and skips the
                            // calibration comparison below, going to WaitingOnJobGetDeviceStatus;
                            // PROCESSING and COMPLETED leave the state unchanged unless the
                            // comparison moves it.
                            case IXVEVO.Jarvis.DeviceSvcs.Definitions.FWJobState.PROCESSING_STOPPED:
                            case IXVEVO.Jarvis.DeviceSvcs.Definitions.FWJobState.ABORTED:
                                jobFailed = true;
                                CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                                break;
                            case IXVEVO.Jarvis.DeviceSvcs.Definitions.FWJobState.PROCESSING:
                                break;
                        }
                        // Done is possible only when the run started as CLEAN and the job has not
                        // failed. For example, if the run started CLEAN, the job is PROCESSING and
                        // the device now reports IDLE, CurrentState becomes Done. If the device
                        // reports another changed state such as PRINTHEAD_ALIGNMENT_AUTO, device
                        // status is checked instead. If it still reports CLEAN, this state repeats
                        // on the next pass.
                        if (currentCalibrationState != startCalibrationState && !jobFailed && startCalibrationState == PenCalibrationState.CLEAN)
                        {
                            switch (currentCalibrationState)
                            {
                                case PenCalibrationState.IDLE:
                                case PenCalibrationState.COMMAND_IN_PROGRESS:
                                case PenCalibrationState.CALIBRATION_COMPLETED:
                                case PenCalibrationState.PRINTING_PEN_ALIGNMENT_PAGE:
                                    CurrentState = MaintenanceState.Done;
                                    break;
                                default:
                                    CurrentState = MaintenanceState.WaitingOnJobGetDeviceStatus;
                                    break;
                            }
                        }
                        break;
                    case MaintenanceState.UserCancel:
                        // Cancels the recorded job and clears its URI before leaving through Exit,
                        // so RunOneLevel returns false; the session URI is not touched here.
                        if (CurrentJobUri != null)
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(Device, CurrentJobUri);
                            CurrentJobUri = null;
                        }
                        CurrentState = MaintenanceState.Exit;
                        break;
                    case MaintenanceState.FailDisplayError:
                        await _pmVm.HideInformationDialog();
                        // FailDisplayError and WaitingOnJobDisplayError show the same
                        // fix-and-retry dialog with an Exit button and keep their state; neither
                        // leads to Done or Exit by itself.
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.WaitingOnJobDisplayError:
                        await _pmVm.HideInformationDialog();
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.WaitingOnJobGetDeviceStatus:
                        // A true status result shows the job error, while false goes to the
                        // offline dialog.
                        await _pmVm.HideErrorDialog();
                        if (await GetDeviceStatus())
                        {
                            CurrentState = MaintenanceState.WaitingOnJobDisplayError;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.FailPrinterOffLine;
                        }
                        break;
                    case MaintenanceState.FailGetDeviceStatus:
                        // Reached when no job URI was obtained: a true status result shows the
                        // device error, a false one the offline error.
                        if (await GetDeviceStatus())
                        {
                            CurrentState = MaintenanceState.FailDisplayError;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.FailPrinterOffLine;
                        }
                        break;
                    case MaintenanceState.FailPrinterOffLine:
                        await _pmVm.HideInformationDialog();
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        break;
                    case MaintenanceState.Done:
                        // Done hides both dialogs and is the only case that sets succeeded, which
                        // the method returns.
                        await _pmVm.HideInformationDialog();
                        await _pmVm.HideErrorDialog();
                        succeeded = true;
                        running = false;
                        break;
                    case MaintenanceState.Exit:
                        await _pmVm.HideInformationDialog();
                        await _pmVm.HideErrorDialog();
                        running = false;
                        break;
                }
            }
            return succeeded;
        }
    }
}
