/*
 * Drives an automatic pen alignment as a loop over the shared CurrentState, where each pass runs
 * one case of the switch and usually picks the next state. The run refuses to start while the
 * device already reports the CLEAN calibration state. Otherwise it checks device status, starts
 * the alignment job through SetCalibrationState and hands progress to BeginMonitorDeviceStatus.
 * Dialog cases that set no next state run again on every pass until CurrentState is changed from
 * outside Run, as UserCancel and WaitingOnJobGetDeviceStatus are, since no case here enters them.
 * The loop ends only through Exit, which hides both dialogs.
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
    public class PenAlignmentAutoHelper : MaintenanceBaseHelper, IMaintenanceHelper
    {
        private readonly IProductMaintenanceViewModel _pmVm;
        private readonly IInternalPrintService _intPrintServiceProvider;

        /// <summary>
        /// Both pmVm and intPrintServiceProvider must be non-null, or ArgumentNullException is
        /// thrown; CurrentError and CurrentStatus start at NOSTATUS, the no-error value that Run
        /// compares against after each status query.
        /// </summary>
        public PenAlignmentAutoHelper(
            IProductMaintenanceViewModel pmVm,
            IResourceInstance resourceInstance,
            IDeviceManager deviceManager,
            IInternalPrintService intPrintServiceProvider,
            IDeviceStatus status,
            ILogHelper logger = null)
            : base(resourceInstance, deviceManager, intPrintServiceProvider, status, logger)
        {
            if( pmVm == null)
            {
                throw new ArgumentNullException("pmVm");
            }
            _pmVm = pmVm;
            CurrentError = StatusType.NOSTATUS;
            CurrentStatus = StatusType.NOSTATUS;
            if (intPrintServiceProvider == null)
            {
                throw new ArgumentNullException("intPrintServiceProvider");
            }
            _intPrintServiceProvider = intPrintServiceProvider;
        }
        /// <summary>
        /// Completes only when the Exit case clears running; the outcome reaches the user through
        /// the view model's dialogs, not through a return value.
        /// </summary>
        public async Task Run()
        {
            bool running = true;
            // Both states are reset on each call, so a second Run starts again from the
            // calibration check whatever state an earlier run ended in.
            PreviousState = MaintenanceState.Unknown;
            CurrentState = MaintenanceState.CheckPenAlignmentCalibrationState;
            while (running)
            {
                switch (CurrentState)
                {
                    case MaintenanceState.CheckPenAlignmentCalibrationState:
                        var calibrationStatus = await DeviceManager.DeviceOperationService.GetCalibrationState(_pmVm.CurrentDevice as DeviceDataContract);
                        // A device already in CLEAN is treated as running another alignment, so no
                        // new job is started; any other reported state goes on to the status
                        // check.
                        if(calibrationStatus == PenCalibrationState.CLEAN)
                        {
                            CurrentState = MaintenanceState.AnotherCalibrationInProgress;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.CheckDeviceStatus;
                        }
                        break;
                    case MaintenanceState.AnotherCalibrationInProgress:
                        // This case sets no next state, so the same dialog call repeats on each
                        // pass until CurrentState is changed outside this loop.
                        await _pmVm.DisplayErrorDialog(_pmVm.GetString("AlignmentProgress_Title"), 
                            ResourceInstance.GetString("AlignmentError_AnotherAlignmentInProgress"), 
                            ButtonType.Back, 
                            CurrentJobUri);
                        break;
                    case MaintenanceState.CheckDeviceStatus:
                        // The bool from GetDeviceStatus is ignored here; the branch reads
                        // CurrentError as left after the call, and only NOSTATUS lets the job
                        // start.
                        await GetDeviceStatus();
                        if (CurrentError == StatusType.NOSTATUS)
                        {
                            CurrentState = MaintenanceState.StartPenAlingnmentPage;
                        }
                        else
                        {
                            CurrentState = MaintenanceState.FailDisplayError;
                        }
                        break;
                    case MaintenanceState.StartPenAlingnmentPage:
                        try
                        {
                            // Passing CLEAN with a null session requests the alignment job and
                            // returns its URI; a cancelled request is logged and leaves
                            // CurrentJobUri as it was, so an empty URI then routes to
                            // FailGetDeviceStatus.
                            CurrentJobUri = await DeviceManager.DeviceOperationService.SetCalibrationState(_pmVm.CurrentDevice as DeviceDataContract, PenCalibrationState.CLEAN, null);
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
                            await _pmVm.HideErrorDialog();
                            CurrentState = MaintenanceState.StartMonitorJob;
                        }
                        break;
                    case MaintenanceState.StartMonitorJob:
                        // The state is assigned before monitoring begins, so this assignment
                        // cannot replace a state written once monitoring is running; the monitor
                        // waits for COMMAND_SEQUENCE_COMPLETED with a two-second TimeSpan and an
                        // integer limit of 300000 (5 * 60 * 1000).
                        CurrentState = MaintenanceState.WaitingOnJobDone;
                        BeginMonitorDeviceStatus(IXVEVO.Jarvis.DeviceSvcs.Services.StatusTransition.COMMAND_SEQUENCE_COMPLETED, TimeSpan.FromSeconds(2), 5 * 60 * 1000);
                        break;
                    case MaintenanceState.WaitingOnJobDone:
                        // Shows the in-progress information dialog for the current job and keeps
                        // this state, so leaving it depends on CurrentState being changed
                        // elsewhere.
                        await _pmVm.DisplayInformationDialog(true, CurrentJobUri);
                        break;
                    case MaintenanceState.UserCancel:
                        // The job is cancelled only when a URI is recorded, and the URI is cleared
                        // afterwards so no later step refers to the cancelled job.
                        if (CurrentJobUri != null)
                        {
                            await DeviceManager.DeviceOperationService.CancelPrintJob(_pmVm.CurrentDevice as DeviceDataContract, CurrentJobUri);
                            CurrentJobUri = null;
                        }
                        CurrentState = MaintenanceState.Exit;
                        break;
                    case MaintenanceState.FailDisplayError:
                        await _pmVm.HideInformationDialog();
                        // A page left in the printer gets its own unable-to-perform message; every
                        // other error gets the generic fix-and-retry text.
                        if (CurrentError == StatusType.PAGE_IN_PRINTER)
                        {
                            await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("AlignmentError_UnableToPerform"), ButtonType.Exit, CurrentJobUri);
                        }
                        else
                        {
                            await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
                        }
                        break;
                    case MaintenanceState.WaitingOnJobDisplayError:
                        await _pmVm.HideInformationDialog();
                        await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixAndTryAgain"), ButtonType.Back, CurrentJobUri);
                        break;
                    case MaintenanceState.WaitingOnJobGetDeviceStatus:
                        // A false result from GetDeviceStatus skips the error checks below and
                        // goes straight to FailPrinterOffLine.
                        if (await GetDeviceStatus())
                        {
                            // Because of the short-circuit, IsDeviceInErrorCondition is queried
                            // only when CurrentError is NOSTATUS, and either error ends the run at
                            // Exit. Otherwise COMMAND_SEQUENCE_COMPLETED leads to Done and any
                            // other status returns to WaitingOnJobDone; for example, a device
                            // still reporting NOSTATUS keeps waiting.
                            if (CurrentError != StatusType.NOSTATUS ||
                                await _intPrintServiceProvider.IsDeviceInErrorCondition(DeviceManager.SelectedItem))
                            {
                                CurrentState = MaintenanceState.Exit;
                            }
                            else if (CurrentStatus == StatusType.COMMAND_SEQUENCE_COMPLETED)
                            {
                                CurrentState = MaintenanceState.Done;
                            }
                            else
                            {
                                CurrentState = MaintenanceState.WaitingOnJobDone;
                            }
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
                        // Done shows the finished information dialog but does not end the loop;
                        // only Exit sets running to false.
                        await _pmVm.DisplayInformationDialog(false, CurrentJobUri);
                        break;
                    case MaintenanceState.Exit:
                        await _pmVm.HideInformationDialog();
                        await _pmVm.HideErrorDialog();
                        running = false;
                        break;
                }
            }
        }
    }
}
