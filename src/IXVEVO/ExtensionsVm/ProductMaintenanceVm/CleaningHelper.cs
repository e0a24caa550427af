/*
 * Runs cleaning as two nested state loops that share the inherited CurrentState. Run first reads
 * the device's internal print capabilities to queue the cleaning levels and to choose a
 * verification page. It then checks status and runs each level through RunOneLevelPage, printing a
 * verification page after each level and showing the clean-level dialog between levels, except for
 * laser cleaning. RunOneLevelPage starts one internal print job, monitors it through the base
 * class notification handler, and returns true only when it reaches Done. Because both loops share
 * CurrentState and PreviousState, Run either sets its next state or stops after every
 * RunOneLevelPage call.
 */
using System;
using System.Collections.Generic;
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
	public class CleaningHelper : MaintenanceBaseHelper, IMaintenanceHelper
	{
		readonly IProductMaintenanceViewModel _pmVm;
		/// <summary>
		/// Queue of cleaning levels still to run, in the order GetDeviceCleaningInfo added them;
		/// the head entry is removed after each successful level.
		/// </summary>
		readonly List<InternalPrintPageType> _cleaningPagesList = new List<DSDef.InternalPrintPageType>();
		/// <summary>
		/// These flags choose the verification page printed after a level. They are checked in the
		/// order verification, print quality, diagnostics, and only the first true one is printed.
		/// </summary>
		bool _cleaningVerificationPageSupported = false;
		bool _printQualityPageSupported = false;
		bool _diagnosticsPageSupported = false;
		List<InternalPrintPageType> _internalPrintCapabilitiesList;
		readonly IInternalPrintService _intPrintServiceProvider;

		public CleaningHelper(IProductMaintenanceViewModel pmVm, 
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

			//These are set as a default. When we start the maintenance operation will read from device status
			CurrentError = StatusType.STATUS_UNKNOWN;
			CurrentStatus = StatusType.STATUS_UNKNOWN;
		}

	
		public async Task Run()
		{
			var currentCleaningLevel = InternalPrintPageType.Unknown;	
			PreviousState = MaintenanceState.Unknown;
			CurrentState = MaintenanceState.CheckDeviceStatus;

			// False when the device reports no capability list or no Cleaning capability; the loop
			// then never runs and Run returns without showing any dialog.
			bool running = await GetDeviceCleaningInfo();

			while (running) 
			{
				switch(CurrentState)
				{
					case MaintenanceState.CheckDeviceStatus :
					{
						await _pmVm.HideErrorDialog(true);
						await GetDeviceStatus();
						// Cartridge problems get a front-panel prompt instead of the generic
						// status error.
						switch(CurrentError) 
						{
						
						case StatusType.FrontPanelCartridgeProblem:
						case StatusType.FrontPanelCartridgeMissing:
							CurrentState = MaintenanceState.FrontPanelPrompt;
							break;
						default:
							// StatusOk is the value that starts cleaning here; any other status
							// shows the status error.
							if (CurrentError == StatusType.StatusOk) 
							{
								CurrentState = MaintenanceState.InitiateCleanningLevel;
							} 
							else 
							{
								CurrentState = MaintenanceState.DisplayStatusError;
							}
							break;
						}	
						break;
					}
					case MaintenanceState.DisplayStatusError :
					{
						//in this case part of the dialog is provided by the status so always use what we have
						await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
						break;
					}
					
					case MaintenanceState.UserCancel :
					{
						CurrentState = MaintenanceState.ExitCleaning;
						break;
					}
					case MaintenanceState.FrontPanelPrompt:
					{
						await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("Cleaning_FrontPanelPrompt"), ButtonType.Close, CurrentJobUri);
						break;
					}

					case MaintenanceState.InitiateCleanningLevel :
					{
						// The level is kept before it is removed so the clean-level dialog can
						// name the level that just finished. The list is not empty on the first
						// pass, because Run only loops after Cleaning was queued.
						currentCleaningLevel = _cleaningPagesList[0];
						await _pmVm.HideCleanLevelDialog(false);

						// RunOneLevelPage returns false only after its Exit state, which has
						// already hidden the dialogs, so Run just stops.
						if (await RunOneLevelPage(_cleaningPagesList[0])) 
						{ 
							_cleaningPagesList.RemoveAt(0); // remove the successful level

							// Laser cleaning runs one level and skips verification, even when more
							// levels are queued.
							if(_pmVm.CurrentMaintenanceType == MaintenanceType.LaserCleaning) 
							{
								CurrentState = MaintenanceState.DoneCleaning;
							} 
							else 
							{
								CurrentState = MaintenanceState.InitiateCleanningLevelVerification;
							}
						} 
						else 
						{
							running = false; 
						}
						break;
					}	

					case MaintenanceState.InitiateCleanningLevelVerification :
					{
						var printJobSucceeded = true;
						// If no verification page is supported, printJobSucceeded stays true and
						// the flow goes straight to the level check below.
						if (_cleaningVerificationPageSupported) 
						{
							printJobSucceeded = await RunOneLevelPage(InternalPrintPageType.CleaningVerificationPage);
						} 
						else if (_printQualityPageSupported) 
						{
							printJobSucceeded = await RunOneLevelPage(InternalPrintPageType.PrintQualityDiagnosticPage);
						} 
						else if (_diagnosticsPageSupported) 
						{
							printJobSucceeded = await RunOneLevelPage(InternalPrintPageType.DiagnosticPage); 
						}
						 
						if (!printJobSucceeded)
						{
							running = false;
						}
						else if(_cleaningPagesList.Count > 0)
						{
							CurrentState = MaintenanceState.PromptForNextCleaningLevel;
						} 
						else 
						{
							CurrentState = MaintenanceState.DoneCleaning;
							await _pmVm.HideCleanLevelDialog(false);
						}
						break;
					}	
			
					case MaintenanceState.PromptForNextCleaningLevel:
					{
						await _pmVm.HideInformationDialog(true); // hide wait spinner
						// This state only shows the dialog. The loop repeats it until CurrentState
						// is changed from outside this method.
						await _pmVm.DisplayCleanLevelDialog(currentCleaningLevel);
						break;
					}	
					case MaintenanceState.DoneCleaning:
					{
						await _pmVm.HideCleanLevelDialog(false);
						await _pmVm.DisplayInformationDialog(false, CurrentJobUri, false); // we're now finished so advance

						break;
					}	
					
					// This is the only exit that hides all three dialogs; the failure paths above
					// rely on RunOneLevelPage's own Exit state instead.
					case MaintenanceState.ExitCleaning:
					{
						await _pmVm.HideErrorDialog(true);
						await _pmVm.HideCleanLevelDialog(true); 
						await _pmVm.HideInformationDialog(true);
						
						running = false;
						break;
					}	
				}
			} // while (running)
		}
	
		// We can be called multiple times if we have to do multiple levels.  
		// When we fail we don't always fully exit (e.g. try again requires us to come back through here)
		// Which also means we may have some unfinished business like a page is printing or a job has been initiated
		// If the page is printing, cancel it.
		// We don't yet have a print job id so we can't use that
		public async Task<bool> RunOneLevelPage(InternalPrintPageType internalPrintPage)
		{
			bool succeeded = false;
			bool running = true;
			// Run's state is overwritten here; the inner loop leaves CurrentState at Done or Exit
			// when it returns.
			PreviousState = MaintenanceState.Unknown;

			// Laser cleaning starts the job at once; other types first ask whether all print jobs
			// are idle.
			if(_pmVm.CurrentMaintenanceType == MaintenanceType.LaserCleaning)
			{
				CurrentState = MaintenanceState.StartCleaning;
			} 
			else 
			{
				CurrentState = MaintenanceState.CheckDeviceState;
			}

			while (running) 
			{
        
				switch(CurrentState)
				{
					case MaintenanceState.CheckDeviceState:
					{
						bool isIdle = false;
						// IsDeviceIdle returns whether the query worked and reports idleness
						// through the callback. If the query fails, cleaning starts anyway; only a
						// confirmed busy printer shows the busy dialog.
						if (await IsDeviceIdle(value => { isIdle = value;})) 
						{ 
							if(isIdle) 
							{ 
								CurrentState = MaintenanceState.StartCleaning;
							}
							else 
							{
								CurrentState = MaintenanceState.PrinterBusy;
							}
						}
						else 
						{
							CurrentState = MaintenanceState.StartCleaning;
						}
						break;
					}

					case MaintenanceState.PrinterBusy:
					{
						// The busy dialog is shown on each pass until CurrentState is changed from
						// outside this loop.
						await _pmVm.DisplayErrorDialog(ResourceInstance.GetString("PrinterBusyTitle"), 
						                               ResourceInstance.GetString("PrinterBusyBody"), 
						                               ButtonType.Exit, CurrentJobUri);
						break;
					}

					case MaintenanceState.StartCleaning :
					{
						try
						{
							if (await StartInternalPrintJob(internalPrintPage))
							{
								CurrentState = MaintenanceState.StartMonitorJob;
							} 
							else 
							{
                                //if we fail to start the job, don't try to get the status again unless the job was the cleaning verification print job
                                if (internalPrintPage == InternalPrintPageType.CleaningVerificationPage)
                                {
                                    CurrentState = MaintenanceState.Exit;
                                }
                                else
                                {
                                    CurrentState = MaintenanceState.FailGetDeviceStatus;
                                }                         
							}
						} 
						catch (OperationCanceledException ex) 
						{
							// The state is left unchanged, so the next pass tries to start the job
							// again.
							Logger?.LogException("", ex);
						}
						break;
					}	
					
					case MaintenanceState.StartMonitorJob :
					{
						// The state is set before monitoring begins because NotifyDeviceStatus
						// only acts while the state is WaitingOnJobDone. The polling interval is 2
						// seconds, and the duration of 300000 is passed through unchanged.
						CurrentState = MaintenanceState.WaitingOnJobDone;
						BeginMonitorDeviceStatus(StatusTransition.JobDone, TimeSpan.FromSeconds(2), 300000);

						break;
					}
					case MaintenanceState.WaitingOnJobDone :
					{
						// Verification and diagnostic pages pass true as the last argument, which
						// the inline comment marks as the last page.
						if (internalPrintPage == InternalPrintPageType.CleaningVerificationPage ||
							internalPrintPage == InternalPrintPageType.PrintQualityDiagnosticPage ||
							internalPrintPage == InternalPrintPageType.DiagnosticPage) 
						{
							await _pmVm.DisplayInformationDialog(true, CurrentJobUri, true); // last page
						} 
						else 
						{
							await _pmVm.DisplayInformationDialog(true, CurrentJobUri, false);
						}
						break;
					}
                    
					case  MaintenanceState.UserCancel :
					{
						// A job that was started is cancelled and its URI cleared, so the dialogs
						// and the job check in GetDeviceStatus no longer use it.
						if(CurrentJobUri != null)
						{
							try
							{
								await  DeviceManager.DeviceOperationService.CancelPrintJob(DeviceManager.SelectedItem, CurrentJobUri);

							} catch (OperationCanceledException ex) 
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
						await _pmVm.HideInformationDialog(false); 
						var idle = false;
						if (await IsDeviceIdle(value => { idle = value;}) && idle) 
						{ 

							await _pmVm.DisplayErrorDialog(ResourceInstance.GetString("PrinterBusyTitle"), 
							                               ResourceInstance.GetString("PrinterBusyBody"), 
							                               ButtonType.Exit, CurrentJobUri);
						} 
						else 
						{
							await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);
						}

						break;
					}

					case  MaintenanceState.WaitingOnJobDisplayError :
					{

						// CurrentError here holds the status that NotifyDeviceStatus copied from
						// the failing notification. Cartridge errors skip the status refresh and
						// show the front-panel message instead.
						if(CurrentError == StatusType.FrontPanelCartridgeMissing ||
						   CurrentError == StatusType.FrontPanelCartridgeProblem)
						{
							CurrentState = MaintenanceState.FrontPanelInterventionNeeded;
						}
						else if (!await GetDeviceStatus()) 
						{
							CurrentState = MaintenanceState.FailPrinterOffLine;
						} 
						else 
						{
							//Dismiss spinner and show blocking page with error and back button
							await _pmVm.HideInformationDialog(false);
							await _pmVm.DisplayErrorDialog(Status, ResourceInstance.GetString("FixAndTryAgain"), ButtonType.Back, CurrentJobUri);
						}
						break;
					}
					case MaintenanceState.FrontPanelInterventionNeeded :
					{
						await _pmVm.HideInformationDialog(false);
						await _pmVm.DisplayErrorDialog(ResourceInstance.GetString("Clean"), 
						                               ResourceInstance.GetString("CleaningHasStarted"), ButtonType.Back, CurrentJobUri);
						break;
					}
					case MaintenanceState.WaitingOnJobGetDeviceStatus:
					{
						// The checks run in order: an unreachable device, then any reported error,
						// then a busy printer that needs monitoring again; only the remaining case
						// counts as success.
						if (!await GetDeviceStatus())
						{
							CurrentState = MaintenanceState.FailPrinterOffLine;
						}
						else if(CurrentError != StatusType.StatusOk || await _intPrintServiceProvider.IsDeviceInErrorCondition(DeviceManager.SelectedItem))
						{
							CurrentState = MaintenanceState.Exit;
						}
						else if(CurrentStatus == StatusType.StatusPrinterBusy)
						{
							CurrentState = MaintenanceState.StartMonitorJob; // Job still in progress: monitor it again
						}
						else 
						{
							CurrentState = MaintenanceState.Done; // this is the only way
						}
						break;
					}
						
					case MaintenanceState.FailGetDeviceStatus:
					{ 
						await _pmVm.HideErrorDialog(true);
						// Reached when the print job could not start. A failed status read is
						// treated as offline; otherwise FailDisplayError chooses the dialog.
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
						await _pmVm.HideInformationDialog(false);
						// The title comes from the lost-communications error string instead of
						// Status, since the last status read failed.
						await _pmVm.DisplayErrorDialog(_pmVm.GetErrorString(StatusType.StatusLostComms), ResourceInstance.GetString("FixProblemAndRetry"), ButtonType.Exit, CurrentJobUri);

						break;
					}
					
					case  MaintenanceState.Done :
					{
						//Print page succeeded
						await _pmVm.HideErrorDialog(true);
						// This is the only place succeeded becomes true; the loop's other way out
						// is Exit, which returns false.
						succeeded = true;
						running = false;
						break;
						
					}
						
					case  MaintenanceState.Exit :
					{
						await _pmVm.HideErrorDialog(true);
						await _pmVm.HideInformationDialog(true);
						await _pmVm.HideErrorDialog(true);

						running = false;
						break;
						
					}
					
				}//switch(CurrentState)
			} //while (running)
			return succeeded;
		} // RunOneLevelPage


		async Task<bool> GetDeviceCleaningInfo()
		{
			bool succeeded = false;
			// The capability list is fetched again on each call and decides both the level queue
			// and the verification flags.
			_internalPrintCapabilitiesList = await DeviceManager.DeviceOperationService.GetInternalPrintCapabilities(DeviceManager.SelectedItem);

			if (_internalPrintCapabilitiesList != null && _internalPrintCapabilitiesList.Contains(InternalPrintPageType.Cleaning))
			{
				// For example, capabilities of Cleaning, DeepCleaning and DiagnosticPage with
				// PenCleaningSupported true give a queue of Cleaning then DeepCleaning, with only
				// the diagnostics flag set. PenCleaning is queued only when the view model and the
				// device both support it.
				_cleaningPagesList.Add(InternalPrintPageType.Cleaning);
				succeeded = true;

				if (_pmVm.PenCleaningSupported && _internalPrintCapabilitiesList.Contains(InternalPrintPageType.PenCleaning)) 
				{
					_cleaningPagesList.Add(InternalPrintPageType.PenCleaning);
				}	

				if (_internalPrintCapabilitiesList.Contains(InternalPrintPageType.DeepCleaning))
				{
					_cleaningPagesList.Add(InternalPrintPageType.DeepCleaning);
				}
				
				_cleaningVerificationPageSupported = _internalPrintCapabilitiesList.Contains(InternalPrintPageType.CleaningVerificationPage); 
				_printQualityPageSupported = _internalPrintCapabilitiesList.Contains(InternalPrintPageType.PrintQualityDiagnosticPage);
				_diagnosticsPageSupported = _internalPrintCapabilitiesList.Contains(InternalPrintPageType.DiagnosticPage);
			} 

			return succeeded;
		}
	}	
}
