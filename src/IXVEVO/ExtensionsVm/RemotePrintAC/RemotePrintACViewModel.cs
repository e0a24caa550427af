using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using IXVEVO.HpConnected;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.ExtensionsVm.Abstractions;
using HPResourceInstance.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IO = System.IO;
using System.Threading;

namespace IXVEVO.ExtensionsVm.RemotePrintAC
{
    /// <summary>
    /// View Model for the Action Center
    /// </summary>
    public class RemotePrintACViewModel : BindableBase
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IHPFileSystem _fileSystem;
        private IResourceInstance _resourceInstance;
        private ICommonUiHelper _commonUiHelper;
        private ISystemInfo _systemInfo;
        private ISupportViewModel _supportViewModel;
        private IHPLauncher _launcher;
		private IConnectedService _connectedService = null;
		private IConnectedRemoteJobStorage _connectedRemoteJobStorage = null;
        /// <summary>
        /// Static, so all instances of this view model share one lock over list and storage
        /// changes.
        /// </summary>
        private static SemaphoreSlim _listLockAccess = new SemaphoreSlim(1, 1);
        private bool bProcessingJobUpdate;
        /// <summary>
        /// Maps a job state from the print service to the card StatusID; states not listed leave
        /// the StatusID unchanged.
        /// </summary>
        private static Dictionary<int, uint> JobStateToStatusID = new Dictionary<int, uint>
        {
            { 3, 30003 },
            { 5, 30003 },
            { 4, 30003 },
            { 6, 30003 },
            { 7, 30009 },
            { 8, 30002 },
            { 9, 30004 }
        };
        /// <summary>
        /// Static, so the reentrancy guard for expiry is shared across instances, unlike the
        /// per-instance job update flag.
        /// </summary>
        private static bool bWithinRemoveExpiredJobs = false;
        private string _windowTitleText = string.Empty;
        private bool _waitingForData = false;
        private bool _showNoJobsMessage = false;
        private ObservableCollection<ActivityViewRec> _actionCenterList = new ObservableCollection<ActivityViewRec>();
        private ActivityViewRec _lastSelectedItem = new ActivityViewRec();
        private Int32 _lastSelectedIndex = -1;

        /// <summary>
        /// RemotePrintACViewModel
        /// </summary>
        public RemotePrintACViewModel(IDeviceManager deviceManager, IHPFileSystem fileSystem, ISystemInfo systemInfo, ILogHelper logHelper)
            : base(PageId.RemotePrintActivityCenter)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            this._deviceManager = deviceManager;

            if (systemInfo == null)
            {
                throw new ArgumentNullException(nameof(systemInfo));
            }

            this._systemInfo = systemInfo;
            this._fileSystem = fileSystem;
            Logger = logHelper;
        }

        /// <summary>
        /// Loads activity center data
        /// </summary>
        public async Task<bool> Init(ICommonUiHelper commonUiHelper, ISupportViewModel supportViewModel, IHPLauncher launcher, IResourceInstance resourceInstance, INavigationService navigationService, object optionalLaunchArg = null)
        {
            Logger?.LogEnter();

            if ((_deviceManager == null) || (_deviceManager.ConnectedService == null))
            {
                return (false);
            }
            _connectedService = _deviceManager.ConnectedService;

            this.Navigation = navigationService;
            this._resourceInstance = resourceInstance;
            this._commonUiHelper = commonUiHelper;
            this._supportViewModel = supportViewModel;
            this._launcher = launcher;

            ActivityViewRec rec = new ActivityViewRec();
            rec.InitImageObjects(commonUiHelper);

            if (optionalLaunchArg != null)
            {
                Logger?.LogInfo(LogLevel.Always, "RemotePrintACViewModel.Init optionalLaunchArg: " + optionalLaunchArg.ToString());
            }
            else
            {
                Logger?.LogInfo(LogLevel.Always, "RemotePrintACViewModel.Init optionalLaunchArg: null");
            }

            bool bLoaded = true;

            //Clear the list of work records.      
            this.ActivityCenterList.Clear();
            this.LastSelectedIndex = -1;

            //Load the notifications, both print and tasks
            bLoaded = await LoadConnectedRemoteJobData();
            // Both guards are reset before the first poll so a flag left set by an earlier run
            // cannot block this one.
            bWithinRemoveExpiredJobs = false;
            bProcessingJobUpdate = false;
            await UpdateJobStatus();

            //Check if any Cards are available, then select the first one
            if( (LastSelectedIndex == -1) && (ActivityCenterList.Count > 0) )
            {
                LastSelectedIndex = 0;
            }

            Logger?.LogExit();
            return bLoaded;
        }

        private static bool BIT_SET(uint Mask, uint Bit)
        {
            return (Mask & Bit) == Bit;
        }

        //This method creates records for a new connected service job.
        private void CreateViewRecords(ICommonUiHelper commonUiHelper)
        {
            Logger?.LogEnter();

			// Flag 32768 is cleared on every entry before rebuilding, so entries hidden by it in
			// an earlier pass become visible again unless flag 64 is set.
			_connectedRemoteJobStorage.SetFlagAllEntries(32768u, false);
			this.ActivityCenterList.Clear();
            
			//Information for each device will be displayed as "rows" in the collection control
			foreach (IConnectedRemoteJob remoteJobInfo in _connectedRemoteJobStorage.Entries)
            {
                ActivityViewRec activityCenterData = new ActivityViewRec(remoteJobInfo, commonUiHelper, _resourceInstance);
                // Records with EntryID 0 or below are never shown.
                if (activityCenterData.EntryID > 0)
                {
                    if (_connectedRemoteJobStorage.IsFlagSet(4u))
                    {
                        activityCenterData.TestDisplay = activityCenterData.StatusID.ToString();
                    }

                    //Don't show the canceled or user cleared entries
                    if (!remoteJobInfo.IsFlagSet(64u) && !remoteJobInfo.IsFlagSet(32768u))
                    {
                        //Mark recently added entries
                        activityCenterData.DisplayFlags = BIT_SET(remoteJobInfo.Flags, 512u) ? 1u : 0u;

                        this.ActivityCenterList.Add(activityCenterData);
                    }
                }
            }
            Logger?.LogExit();
        }

        /// <summary>
        /// Loads connected remote job data from JSON file into ConnectedRemoteJobStorage class
        /// </summary>
		private async Task<bool> LoadConnectedRemoteJobData()
		{
            Logger?.LogEnter();

			bool bSuccess = false;
			string funcName = "ActivityCenter.LoadConnectedRremoteJobData: ";
            // Selection is remembered by EntryID, not by index, because the list is rebuilt from
            // storage and positions can change; 0 means nothing to restore.
            uint selectedEntryID = LastSelectedItem != null ? LastSelectedItem.EntryID : 0;
            int selectedIndex = -1;

			this.WaitingForData = true;
			this.ShowNoJobsMessage = false;

            // A fresh storage object is created on every load, replacing any in memory state with
            // what is on disk.
            _connectedRemoteJobStorage = new ConnectedRemoteJobStorage();

			await _connectedRemoteJobStorage.Load(_fileSystem, false);
			Logger?.LogInfo(LogLevel.Info, string.Format("Job data loaded, {0} entries", _connectedRemoteJobStorage.Entries.Count));

			bSuccess = true;

			if (_connectedRemoteJobStorage != null)
			{
                // Entries are marked seen and saved right after the cards are built, so the
                // recently added marking is only visible on this load.
                _connectedRemoteJobStorage.MarkEntriesAsSeenByUser();
                CreateViewRecords(_commonUiHelper);
                await _connectedRemoteJobStorage.Save(_fileSystem);

                //Find the old entry in the repopulated list, to keep the selection on the same entry
                if (ActivityCenterList.Count > 0 && selectedEntryID > 0) 
                {
                    for (int i = 0; i < ActivityCenterList.Count; ++i)
                    {
                        if (ActivityCenterList[i].EntryID == selectedEntryID)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
            }

            Logger.LogInfo(LogLevel.Info, string.Format("selectedIndex:{0}", selectedIndex));
            // When the previously selected entry is gone, selection falls back to an empty record
            // and index -1 rather than null, so the Init step can then select the first card.
            LastSelectedItem = (selectedIndex >= 0)? ActivityCenterList[selectedIndex] : new ActivityViewRec();
            LastSelectedIndex = selectedIndex;
            //Display a message that there are no notifications to display, if there are no items in the list
            this.ShowNoJobsMessage = (this.ActivityCenterList.Count == 0);
          
			if (this.ActivityCenterList.Count <= 0)
			{
				Logger.LogInfo(LogLevel.Info, funcName + "No displayable notifications"); 
			}
            
			this.WaitingForData = false;

            Logger?.LogExit();
            return bSuccess;
		}

        /// <summary>
        /// Loops through the list of remote jobs and gets status for each job active,
        /// returns true if something changes from last status
        /// </summary>
        public async Task<bool> UpdateJobStatus()
        {
            bool bChanged = false;

            Logger?.LogEnter();
            // Reentrancy guard: a second caller arriving while an update is in progress returns
            // false at once instead of queueing on the lock; storage flag 1 also suppresses
            // polling entirely.
            if (!bProcessingJobUpdate && !BIT_SET(this._connectedRemoteJobStorage.Flags, 1u))
            {
                bProcessingJobUpdate = true;
                try
                {
                    //Lock access to list
                    await _listLockAccess.WaitAsync();
                    Logger?.LogInfo(LogLevel.Info, string.Format("List Lock Access granted"));

                    this.WaitingForData = true;

                    //Let's go through each list entry and request the status of the jobs that are still being tracked
                    foreach (ActivityViewRec vRec in this.ActivityCenterList)
                    {
                        // Only jobs still in a tracked status are polled; 30003 is the value
                        // the state table maps the non-final states to, so finished jobs
                        // are not requested again.
                        if (vRec.StatusID == 30003u)
                        {
                            if (await GetJobStatus(vRec))
                            {
                                bChanged = true;
                            }
                        }
                    }
                    //have the status updated. Reload the card data so the new states can be displayed
                    if (bChanged)
                    {
                        Logger?.LogInfo(LogLevel.Info, string.Format("changed"));
                        //used to remember which card was selected and re-select after the data is updated
                        ActivityViewRec lastSelectedItem = null;
                        uint lastSelectedEntryID = LastSelectedItem != null ? LastSelectedItem.EntryID : 0;
                        // Index is cleared before the list is rebuilt so the setter does not touch
                        // a display flag on a card about to be discarded.
                        LastSelectedIndex = -1;
                        LastSelectedItem = null;

                        // Storage is reordered and saved before the cards are rebuilt, so the new
                        // list order matches what is persisted.
                        this._connectedRemoteJobStorage.ReorderJobEntries();
                        await this._connectedRemoteJobStorage.Save(_fileSystem);

                        //Delete all the old cards, creates new cards from the new storage contents and 
                        //repopulates the list
                        this.ActivityCenterList.Clear();
                        this.CreateViewRecords(_commonUiHelper);

                        //Find which card should be selected yet again
                        foreach (ActivityViewRec rec in this.ActivityCenterList)
                        {
                            // No break here, so if duplicate EntryIDs exist the last match wins;
                            // if none matches, the item stays null and IndexOf returns -1.
                            if (rec.EntryID == lastSelectedEntryID)
                            {
                                lastSelectedItem = rec;
                            }
                        }
                        LastSelectedItem = lastSelectedItem;
                        // Setting the index after rebuilding sets display flag 2 on the reselected
                        // card.
                        LastSelectedIndex = this.ActivityCenterList.IndexOf(lastSelectedItem);
                        Logger.LogInfo(LogLevel.Info, string.Format("LastSelectedIndex:{0}", LastSelectedIndex));
                    }
                    this.ShowNoJobsMessage = this.ActivityCenterList.Count <= 0;
                }
                catch (Exception e)
                {
                    Logger?.LogException("ActivityCenterViewModel.UpdateJobStatus ()", e);
                }
                finally
                {
                    //Clear the access lock
                    this.WaitingForData = false;
                    // Released in finally so an exception from a status request cannot leave the
                    // shared lock held and block cancel, clear and expiry.
                    _listLockAccess.Release();
                    this.bProcessingJobUpdate = false;
                }
            }

            Logger?.LogExit();
            return bChanged;
        }

        /// <summary>
        /// Sends a status request to the remote service for the indicated job
        /// </summary>
        private async Task<bool> GetJobStatus(ActivityViewRec rec)
        {
            // Captured before any network call so a change can be detected at the end.
            uint prevStatusID = rec.StatusID;

            if (LogonServiceActive.Instance == null)
            {
                return false;
            }
            Logger?.LogEnter();

            var auth = LogonServiceActive.Instance.GetCurrentAuthorization();
            // An empty authorization pair means no signed in user; no request is sent and nothing
            // changes.
            if (!auth.Equals(default(KeyValuePair<string, string>)))
            {
                string remoteJobResourcePathOrUrl = rec.RemoteJob.RemoteIppResourcePath;

                Logger?.LogInfo(LogLevel.Info, string.Format("ippJob Creating remotejobinfo"));
                var ippJob = await _deviceManager.DeviceOperationService.CreateRemoteIppJobInfo(remoteJobResourcePathOrUrl, auth);
                Logger?.LogInfo(LogLevel.Info, string.Format("ippJob Created remotejobinfo"));
                if (ippJob != null)
                {
                    _connectedService.UpdateJobInfoFromRemoteJob(rec.RemoteJob, ippJob);
                }
                Logger?.LogInfo(LogLevel.Info, string.Format("ippJob Calling GetRemotePrintJobStatus"));
                bool success = await _deviceManager.DeviceOperationService.GetRemotePrintJobStatus(remoteJobResourcePathOrUrl, auth, ippJob);
                Logger?.LogInfo(LogLevel.Info, string.Format("ippJob returned GetRemotePrintJobStatus"));
                if (success)
                {
                    // Unknown job states keep the previous StatusID, so the job keeps being
                    // polled.
                    if (JobStateToStatusID.ContainsKey(ippJob.jobState))
                    { 
                        rec.StatusID = JobStateToStatusID[ippJob.jobState];
                    }
                }
                else
                {
                    // A failed status request with a code of 1280 or higher is treated like job
                    // state 8, so the card leaves the polling set instead of being retried
                    // forever.
                    if (ippJob?.StatusCode >= 1280)
                    {
                        rec.StatusID = JobStateToStatusID[8];
                    }
                    Logger?.LogInfo(LogLevel.Info, string.Format("ippJob StatusCode: {0}", ippJob?.StatusCode));
                }
                Logger?.LogInfo(LogLevel.Info, string.Format("success: {0}, jobstate: {1}, statusID: {2}", success, ippJob?.jobState, rec.StatusID));
            }
            
            Logger?.LogExit();
            // Reports a change only when the status value differs, which is what drives the
            // reorder, save and rebuild in the caller.
            return rec.StatusID != prevStatusID;
            
        }

        /// <summary>
        /// Remove from the activity center list those jobs whose age has expired
        /// </summary>
        public async Task<bool> RemoveExpiredJobs()
        {
            bool bChanged = false;
            if (!bWithinRemoveExpiredJobs)
            {
                bWithinRemoveExpiredJobs = true;
                try
                {
                    //Lock access to list
                    await _listLockAccess.WaitAsync();
                    Logger?.LogInfo(LogLevel.Info, string.Format("List Lock Access granted"));

                    // Entries older than the limit of 7 are dropped from storage; the list is
                    // saved and rebuilt only when something was removed.
                    bChanged = this._connectedRemoteJobStorage.RemoveExpiredJobs(7u);
                    if (bChanged)
                    {
                        await this._connectedRemoteJobStorage.Save(_fileSystem);
                        this.CreateViewRecords(_commonUiHelper);
                    }
                }
                finally
                {
                    //Clear the access lock
                    _listLockAccess.Release();
                    bWithinRemoveExpiredJobs = false;
                }
            }
            return bChanged;
        }

        #region Properties

        /// <summary>
        /// An interface logger object for this class
        /// </summary>
        public static ILogHelper Logger { get; set; }

        /// <summary>
        /// Indicates if the UI is waiting for data to show
        /// </summary>
        public bool WaitingForData
        {
            get
            {
                return this._waitingForData;
            }

            set
            {
                SetProperty(ref _waitingForData, value);
            }
        }

        /// <summary>
        /// The title of the UI window.
        /// </summary>
        public string WindowTitleText
        {
            get
            {
                return this._windowTitleText;
            }

            set
            {
                SetProperty(ref _windowTitleText, value);
            }
        }
        
        /// <summary>
        /// Returns the state of the flag that indicates if "No Jobs" should be displayed.
        /// </summary>
        public bool ShowNoJobsMessage
        {
            get
            {
                return _showNoJobsMessage;
            }
            set
            {
                SetProperty(ref _showNoJobsMessage, value);
            }
        }

        /// <summary>
        /// Returns the graphic to display in the background of the list UI indicating there are no more notification jobs to display.
        /// </summary>
        public IO.Stream NoJobsImage
        {
            get
            {
                return ActivityViewRec.StatusImageStreams[ActivityViewRec.IconType.eUndefined];
            }
        }

        /// <summary>
        /// Returns list of notification records
        /// </summary>
        public ObservableCollection<ActivityViewRec> ActivityCenterList
        {
            get
            {
                return _actionCenterList;
            }
            set
            {
                SetProperty(ref _actionCenterList, value);
            }
        }

        /// <summary>
        /// Returns the last entry selected in the list of notes.
        /// </summary>
        public ActivityViewRec LastSelectedItem
        {
            get
            {
                return _lastSelectedItem;
            }
            set
            {
                SetProperty(ref _lastSelectedItem, value);
            }
        }

        /// <summary>
        /// Gets/Sets the index of the entry most recently selected
        /// </summary>
        public Int32 LastSelectedIndex
        {
            get
            {
                return _lastSelectedIndex;
            }
            set
            {
                // The old index is captured before SetProperty so its display flag 2 can be
                // cleared on the card that lost selection.
                int oldIndex = _lastSelectedIndex;
                if (SetProperty(ref _lastSelectedIndex, value))
                {
                    // Both indices are range checked because the list may have been cleared or
                    // shortened since the index was stored.
                    if (oldIndex >= 0 && oldIndex < this.ActivityCenterList.Count)
                    {
                        this.ActivityCenterList[oldIndex].DisplayFlags &= ~2u;
                    }
                    if (_lastSelectedIndex >= 0 && _lastSelectedIndex < this.ActivityCenterList.Count)
                    {
                        this.ActivityCenterList[_lastSelectedIndex].DisplayFlags |= 2u;
                        // Only the newly selected card is refreshed explicitly.
                        this.ActivityCenterList[_lastSelectedIndex].RefreshUI();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ViewRec matching the input entry ID.
        /// Returns null if none found.
        /// </summary>
        /// <param name="entryID">EntryID to search for</param>
        private ActivityViewRec Find(uint entryID)
        {
            foreach (ActivityViewRec rec in ActivityCenterList)
            {
                if (rec.EntryID == entryID)
                {
                    return rec;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the index within ActivityCenterList of the ViewRec matching the input entry ID.
        /// Returns -1 if none found.
        /// </summary>
        /// <param name="entryID">EntryID to search for</param>
        private Int32 FindIndex(uint entryID)
        {
            for (Int32 index = 0; index < ActivityCenterList.Count; ++index)
            {
                if (ActivityCenterList[index].EntryID == entryID)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Cancels the remote job associated with the indicated entryID
        /// </summary>
        public async Task<bool> CancelRemoteJob(uint entryID)
        {
            bool bOK = false;
            // The record is looked up before taking the lock, so it may refer to a card removed by
            // a concurrent update.
            ActivityViewRec rec = Find(entryID);

            Logger?.LogEnter();
            try
            {
                //Lock access to list
                await _listLockAccess.WaitAsync();
                Logger?.LogInfo(LogLevel.Info, string.Format("List Lock Access granted"));

                if (rec != null && LogonServiceActive.Instance != null)
                {
                    var auth = LogonServiceActive.Instance.GetCurrentAuthorization();
                    if (!auth.Equals(default(KeyValuePair<string, string>)))
                    {
                        var remoteJobResourcePathOrUrl = rec.RemoteJob.RemoteIppResourcePath;
                        var ippJob = await _deviceManager.DeviceOperationService.CreateRemoteIppJobInfo(remoteJobResourcePathOrUrl, auth);
                        if (ippJob != null)
                        {
                            _connectedService.UpdateJobInfoFromRemoteJob(rec.RemoteJob, ippJob);
                        }
                        bool bCanceled = await _deviceManager.DeviceOperationService.CancelRemotePrintJob(remoteJobResourcePathOrUrl, auth, ippJob);
                        // Status changes only when the cancel call succeeds and the returned state
                        // is in the table. The result value stays false regardless of outcome.
                        if (bCanceled && JobStateToStatusID.ContainsKey(ippJob.jobState))
                        {
                            rec.StatusID = JobStateToStatusID[ippJob.jobState];
                        }
                        Logger?.LogInfo(LogLevel.Info, string.Format("success: {0}, jobstate: {1}, statusID: {2}", bCanceled, ippJob?.jobState, rec.StatusID));
                    }
                }
            }
            finally
            {
                //Clear the access lock
                _listLockAccess.Release();
            }

            Logger?.LogExit();
            return bOK;
        }

        /// <summary>
        /// Clears the notification associated with the indicated entryID
        /// </summary>
        public async Task<bool> ClearNotification(uint entryID)
        {
            bool bOK = false;
            ActivityViewRec rec = Find(entryID);

            Logger?.LogEnter();
            try
            {
                //Lock access to list
                await _listLockAccess.WaitAsync();
                Logger?.LogInfo(LogLevel.Info, string.Format("List Lock Access granted"));

                if (rec != null)
                {
                    // The card is removed from view first; flag 64 on the job is then saved
                    // so the clear survives a reload. Saving happens only when SetFlag reports a
                    // change.
                    this.ActivityCenterList.Remove(rec);
                    // Selection is reset to an empty record with index -1 because the removed card
                    // may have been the selected one.
                    LastSelectedItem = new RemotePrintAC.ActivityViewRec();
                    LastSelectedIndex = -1;

                    if (rec.RemoteJob.SetFlag(64u, true))
                    {
                        await this._connectedRemoteJobStorage.Save(_fileSystem);
                    }

                    if (this.ActivityCenterList.Count <= 0)
                    {
                        this.ShowNoJobsMessage = true;
                    }
                }
            }
            finally
            {
                //Clear the access lock
                _listLockAccess.Release();
            }

            Logger?.LogExit();
            return bOK;
        }

        /// <summary>
        /// Tells the UI to show the clear notification button on a card with the indicated entryID and 
        /// whose job is in a completed state
        /// </summary>
        /// <param name="entryID"></param>
        /// <param name="state">true to show the button, false to hide it</param>
        public async void SetShowClearGlyph(uint entryID, bool state)
        {
            // Index is resolved once the lock is held, so the list cannot change under it.
            Int32 index = -1;

            Logger?.LogEnter();
            try
            {
                //Lock access to list
                await _listLockAccess.WaitAsync();
                Logger?.LogInfo(LogLevel.Info, string.Format("List Lock Access granted"));

                index = FindIndex(entryID);
                if (index >= 0)
                {
                    // Display flag 4 shows the clear button, and only on cards that offer it; any
                    // other case clears the bit.
                    if (state && ActivityCenterList[index].HasClearNotificationGlyph)
                    {
                        this.ActivityCenterList[index].DisplayFlags |= 4u;
                    }
                    else
                    {
                        this.ActivityCenterList[index].DisplayFlags &=  ~4u;
                    }
                }
            }
            finally
            {
                //Clear the access lock
                _listLockAccess.Release();
            }
            Logger?.LogExit();
        }

       #endregion
    }

    public class ActivityRecBase
    {
        public enum KindEnum {eUnknown,ePrintJob,eSmartTask};

        public DateTime  Created {get;set;}

        public DateTime  Completed {get;set;}

        public Int32 Priority {get;set;}

        public KindEnum Classification {get;set;}


        protected virtual void Reset()
        {
            // Priority starts at Int32.MaxValue and Completed at DateTime.MinValue until real
            // values are assigned.
            this.Created = DateTime.Now;
            this.Completed = DateTime.MinValue;
            this.Classification = KindEnum.eUnknown;
            this.Priority = Int32.MaxValue;
        }

        public ActivityRecBase()
        {
            Reset();
        }
    }

    public class ActivityRec
    {
        public RemoteJobRec RemoteJobData {get;}

        public ActivityRec()
        {
        }


        /// <summary>
        /// The parameter is passed through unchanged to RemoteJobRec.
        /// </summary>
        public ActivityRec(Int32 RefIDOrNegIndex)
        {
            this.RemoteJobData = new RemoteJobRec(RefIDOrNegIndex);
        }
    }
}
