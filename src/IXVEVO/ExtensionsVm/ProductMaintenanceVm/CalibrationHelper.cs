/*
 * Runs a laser calibration as a loop driven by CurrentState: it checks device status, starts a
 * LaserCalibration internal print job, then monitors the job until it ends, showing dialogs
 * through the product maintenance view model along the way. State, job URI and status values live
 * in the inherited MaintenanceBaseHelper members, and NotifyDeviceStatus and GetDeviceStatus
 * change those members too, so the loop reacts to transitions made outside Run. States that only
 * show a dialog leave CurrentState as it is, so the loop repeats them until something else changes
 * the state. Only the Exit state ends Run.
 */
using System;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using DSDef = IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
	public class CalibrationHelper : MaintenanceBaseHelper, IMaintenanceHelper
	{
		readonly IProductMaintenanceViewModel _pmVm;
		readonly IInternalPrintService _intPrintServiceProvider;

		public CalibrationHelper(IProductMaintenanceViewModel pmVm, 
		                         IResourceInstance resourceInstance, 
		                         IDeviceManager deviceManager, 
		                         IInternalPrintService intPrintServiceProvider,
		                         IDeviceStatus status,
		                         ILogHelper logger = null):base(resourceInstance, deviceManager, intPrintServiceProvider, status, logger )
		{
			if (pmVm == null)
				throw new ArgumentNullException("pmVm");

			_pmVm = pmVm;

			if(intPrintServiceProvider == null)
				throw new ArgumentNullException("intPrintServiceProvider");

			_intPrintServiceProvider = intPrintServiceProvider;
		}

	
		public async Task Run()
		{
			bool running = true;
			PreviousState = MaintenanceState.Unknown;
			CurrentState = MaintenanceState.CheckDeviceStatus;

			while (running) 
			{
				switch(CurrentState)
				{
					case MaintenanceState.CheckDeviceStatus :
					{
						// GetDeviceStatus first resets CurrentError to STATUS_UNKNOWN and sets
						// STATUS_LOST_COMMS when the read fails, so the check below sees only
						// values from this refresh, never a leftover one.
						await GetDeviceStatus();
						if (CurrentError == StatusType.StatusOk)
						{
							CurrentState = MaintenanceState.StartLaserCalibration;
						} 
						else
						{
							CurrentState = MaintenanceState.FailDisplayError;
						}
						break;
					}
					case MaintenanceState.StartLaserCalibration :
					{

						await _pmVm.HideErrorDialog(true);
							
						try
						{
							// StartInternalPrintJob stores the job URI from the device callback in
							// CurrentJobUri, which the cancel path and the dialogs below use. A
							// false result goes to FailGetDeviceStatus, which re-reads status to
							// pick the offline or the general error dialog.
							if (await StartInternalPrintJob(InternalPrintPageType.LaserCalibration))
							{
								CurrentState = MaintenanceState.StartMonitorJob;
							} 
							else 
							{
								CurrentState = MaintenanceState.FailGetDeviceStatus;
							}
						} 
						catch (OperationCanceledException ex) 
						{
							// The state is left unchanged here, so the next pass tries to start
							// the job again.
							Logger?.LogException("", ex);
						}
						break;
					}	
					
					case MaintenanceState.StartMonitorJob :
					{
						// The state must be WaitingOnJobDone before monitoring begins, because
						// NotifyDeviceStatus only advances the state when it finds
						// WaitingOnJobDone.
						CurrentState = MaintenanceState.WaitingOnJobDone;
						BeginMonitorDeviceStatus(StatusTransition.JobDone, TimeSpan.FromSeconds(2), 300000);

						break;
					}
					case MaintenanceState.WaitingOnJobDone :
					{
						// Shown again on each pass while waiting; NotifyDeviceStatus moves the
						// state on, for example to Done, UserCancel or WaitingOnJobDisplayError.
						await _pmVm.DisplayInformationDialog(true, CurrentJobUri, false); // Start alignment

						break;
					}

					case  MaintenanceState.UserCancel :
					{
						// Only a job that was started is cancelled. Clearing the URI stops later
						// dialogs and the job check in GetDeviceStatus from referring to it.
						if(CurrentJobUri != null)
						{
							try
							{
								await  DeviceManager.DeviceOperationService.CancelPrintJob(DeviceManager.SelectedItem, CurrentJobUri);
							} 
							catch (OperationCanceledException ex) 
							{
								Logger?.LogException("", ex);
							}

							CurrentJobUri = null;
						}
					
					
						CurrentState = MaintenanceState.Exit;
						break;
					}

					case  MaintenanceState.FailDisplayError :
					{
						//Dismiss spinner and show error dialog
						await _pmVm.HideInformationDialog(true); // stop (hide) alignment spinner
						await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);

						break;
					}

					case  MaintenanceState.WaitingOnJobDisplayError :
					{
						//Dismiss spinner and show blocking page with error and back button
						await _pmVm.HideInformationDialog(true);
						await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixAndTryAgain"), ButtonType.Back, CurrentJobUri);
						break;
					}
					case MaintenanceState.WaitingOnJobGetDeviceStatus:
					{
						// The checks run in order: an unreachable device first, then any error
						// from status or the print service ends the run, then a busy printer
						// restarts monitoring, and only a clean, not-busy result reaches Done.
						if (!await GetDeviceStatus()) 
						{
							CurrentState = MaintenanceState.FailPrinterOffLine;
						} 
						else if((CurrentError != StatusType.StatusOk) || await _intPrintServiceProvider.IsDeviceInErrorCondition(DeviceManager.SelectedItem)) 
						{
							CurrentState = MaintenanceState.Exit;
						} 
						else if(CurrentStatus == StatusType.StatusPrinterBusy)
						{
							//Job still in progress: monitor it again, the last notification ended the monitoring
							CurrentState = MaintenanceState.StartMonitorJob;
						} 
						else 
						{
							// This is the only way
							CurrentState = MaintenanceState.Done;
						}
						break;
					}
					case MaintenanceState.FailGetDeviceStatus:
					{
						// When the job could not start, a failed status read means the device is
						// offline; otherwise the general error dialog is shown.
						if (!await GetDeviceStatus()) 
						{
							CurrentState = MaintenanceState.FailPrinterOffLine;
						} 
						else 
						{
							CurrentState = MaintenanceState.FailDisplayError;
						}
						break;
					}
					
					case  MaintenanceState.FailPrinterOffLine :
					{
						//Dismiss spinner and fail
						await _pmVm.HideInformationDialog(true);
						await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);

						break;
					}
					
					case  MaintenanceState.Done :
					{
						//Print page succeeded
						await _pmVm.DisplayInformationDialog(false, CurrentJobUri, false); // Alignment done, advance to results screen

						break;
					}
						
					case  MaintenanceState.Exit :
					{
						await _pmVm.HideInformationDialog(true);
						await _pmVm.HideErrorDialog(true);

						// This is the only place the loop stops, after both dialogs are hidden.
						running = false;
						break;
						
					}
					
				}
			} //while (running)
		}
	}
}
