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
	/// <summary>
	/// Shared state and device calls for the maintenance helpers. CurrentState is written both by
	/// the helper loops and by the status monitor callback on the UI thread.
	/// </summary>
	public class MaintenanceBaseHelper 
	{
		public IResourceInstance ResourceInstance { get; set; }
		public ILogHelper Logger { get;  set; }
		public IDeviceManager DeviceManager { get; set; }

		public DeviceDataContract Device {get;set;}

		MaintenanceState _currentState;
		public MaintenanceState CurrentState 
		{ 
			get 
			{ 
				return _currentState; 
			}
			set 
			{ 
				// Every assignment records the earlier value, even when the new state is the same
				// as the old one.
				PreviousState = _currentState;
				_currentState = value; 
			}
		}

		public MaintenanceState PreviousState { get; set; }
		
		public DSDef.StatusType CurrentError { get; set; }
		public DSDef.StatusType CurrentStatus { get; set; }
		public String CurrentJobUri { get; set; }
		public IDeviceStatus Status { get; set; }
		public string CurrentSessionUri { get; set; }
		public DSDef.PenAlignmentMode CurrentPenAlignmentMode { get; set; }
        readonly IInternalPrintService _intPrintServiceProvider;
        
		public MaintenanceBaseHelper(IResourceInstance resourceInstance, 
		                             IDeviceManager deviceManager,
		                             IInternalPrintService internalPrintServiceProvider, 
		                             IDeviceStatus status,
		                             ILogHelper logger = null)
		{
			if (deviceManager == null)
				throw new ArgumentNullException("deviceManager");

			DeviceManager = deviceManager;
			Logger = logger;
			Device = DeviceManager.SelectedItem;

			// ResourceInstance may be left null; subclasses call GetString on it without checking.
			if (resourceInstance != null)
			{
				ResourceInstance = resourceInstance;
			}

			if(internalPrintServiceProvider == null)
				throw new ArgumentNullException("internalPrintServiceProvider");

			_intPrintServiceProvider = internalPrintServiceProvider;
		
			if(status == null)
				throw new ArgumentNullException("status");

			Status = status;

			//These are set as a default. When we start the maintenance operation will read from device status
			CurrentError = StatusType.STATUS_UNKNOWN;
			CurrentStatus = StatusType.STATUS_UNKNOWN;

		}
		
		protected async Task<bool> StartInternalPrintJob(InternalPrintPageType internalPrintJobType)
		{
			// InitiateInternalPrintJob sets the job uri through the callback; the result only
			// reports whether the request succeeded.
			var succeeded =  
				await DeviceManager.DeviceOperationService.InitiateInternalPrintJob(Device, 
				                                                                    internalPrintJobType, 
				                                                                   requestDetails => 
				CurrentJobUri = requestDetails);
			return succeeded;
		}

		protected async Task<bool> IsDeviceIdle(Action<bool> setIsIdle)
		{
			var succeeded = 
				await DeviceManager.DeviceOperationService.AreAllJobsInJobCategoryIdle(Device, 
				                                                                       FWJobCategory.Print, 
				                                                                       setIsIdle);
			return succeeded;
		}

		protected async Task<bool> GetDeviceStatus() 
		{
			var success = false;

			//clear out previous findings
			CurrentStatus = StatusType.STATUS_UNKNOWN;
			CurrentError = StatusType.STATUS_UNKNOWN;
			
			if (await Status.GetDeviceStatus(Device, ProtocolType.DiscoveryProtocol)) 
			{
				// A successful request with an empty status list still counts as failure.
				if (Status.ProductStatusList != null && Status.ProductStatusList.Count > 0) 
				{
					success = true;

					CurrentStatus = Status.CurrentStatus;  // so long as we installed status default to "Unknown" (in dev device status)

					if (Status.IsError) 
					{
						CurrentError = Status.CurrentError;
					} 
					// Special case.  If no error and we already asked about a job it means the user canceled without asking us to explicitly cancel the job (e.g. back button)
					else if (CurrentJobUri != null) 
					{ 
						// This only changes the state while waiting in
						// WaitingOnJobGetDeviceStatus; from any other state the error check is
						// ignored.
						if (await _intPrintServiceProvider.IsDeviceInErrorCondition(DeviceManager.SelectedItem) && CurrentState == MaintenanceState.WaitingOnJobGetDeviceStatus) 
						{
							CurrentState = MaintenanceState.Exit; //user manually canceled job via unstub
						}
					}
				}
			}
			else 
			{
				CurrentError = StatusType.STATUS_LOST_COMMS;
			}

			return success;
		}

		protected void BeginMonitorDeviceStatus(StatusTransition toState, TimeSpan pollingInterval, int duration)
		{
            // Adding the handler on every call and removing it only when a notification with
            // arguments arrives means that if none comes, the handler stays attached when
            // monitoring begins again.
            _intPrintServiceProvider.StatusMonitorCallBackEvent += NotifyDeviceStatus;
            _intPrintServiceProvider.BeginMonitorStatus(DeviceManager.SelectedItem, Status, CurrentJobUri, toState, pollingInterval, duration);
		}
		
		// advance state and remove notification
		async void NotifyDeviceStatus(object sender, EventArgs e)
		{
			// Runs on the UI thread so state changes and dialog updates happen in the same context
			// as the helper loops.
			await AsyncUiContext.Default.ExecuteOnUiThread(
				() =>
				{
					if(e != null)  // often get notification with a null StatusMonitorEventArgs
					{
                        // The handler is removed at the first notification with arguments, so a
                        // null one leaves it waiting for the next.
                        _intPrintServiceProvider.StatusMonitorCallBackEvent -= NotifyDeviceStatus;

						DSDef.StatusType statusType = ((StatusMonitorEventArgs)e).Status;
						DSDef.StatusType ledmStatusType = ((StatusMonitorEventArgs)e).LedmStatus;
						bool isError =  ((StatusMonitorEventArgs)e).IsErrorStatus;
						String ioRef  = ((StatusMonitorEventArgs)e).IoRef;
						DSDef.ProductAlertDetails alertDetails = ((StatusMonitorEventArgs)e).AlertDetails;

						if(isError)
						{
							// Every transition below only happens from WaitingOnJobDone, so a
							// notification that arrives after the user has moved on cannot
							// override the current state.
							if (CurrentState == MaintenanceState.WaitingOnJobDone) 
							{
                                //Get the actual current status, even though we have a bad status.
                                CurrentError = statusType;
                                Status.CurrentError = statusType;
                                if (ioRef != null)
                                {
                                    Status.IoRef = ioRef;
                                }
                                //We need this to show that this fresh Status
                                //is different from the last model object.
                                if (alertDetails != null)
                                {
                                    Status.AlertDetails = alertDetails;
                                }
                                CurrentState = MaintenanceState.WaitingOnJobDisplayError;
							}
						} 
						else if(ledmStatusType == StatusType.FrontPanelCartridgeProblem) // one termination point
						{
							if (CurrentState == MaintenanceState.WaitingOnJobDone) 
							{
								CurrentState = MaintenanceState.FrontPanelInterventionNeeded;
							}
						} 
						else if(ledmStatusType == StatusType.StatusDone) // second termination point
						{
							if (CurrentState == MaintenanceState.WaitingOnJobDone) 
							{

								CurrentState = MaintenanceState.Done;
                                
							}
						} 
						else if(ledmStatusType == StatusType.StatusNoMore) // user manually canceled job via unstub
						{
							if(_currentState == MaintenanceState.WaitingOnJobDone)
							{
								// StatusNoMore moves to UserCancel, which cancels the job if a uri
								// is set and then exits.
								CurrentState = MaintenanceState.UserCancel;	
							}
						}
					}
				}
			);
		}
	}
}
