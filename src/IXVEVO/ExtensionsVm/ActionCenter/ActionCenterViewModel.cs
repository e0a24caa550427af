/*
 * Drives an alert list page for one selected device: it loads stored alert entries for the
 * device's model and serial number, turns them into ActionViewRec rows in ActionCenterList, and
 * keeps those rows in step with the device's alert table. Init loads the rows, asks the DeviceVm
 * to refresh its status and subscribes to its PropertyChanged event. Each PrinterStatus change
 * then runs ProcessDeviceUpdate, which merges a new alert table into ActionCenterStorage, saves it
 * and rebuilds the rows through LoadAlertData. Clicks on row elements arrive through
 * ElementClickHandler, which navigates, acknowledges alerts to the device, sends tracking events
 * and records flags on the storage entries before saving. The static CheckActionCenterNotification
 * runs the same merge without a view model and returns a count from the stored entries, and Term
 * removes the subscription that Init adds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using System.Runtime;

using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.ActionCenter;
using IXVEVO.ExtensionsVm.Abstractions;
using System.Diagnostics;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;

using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.ActionCenter.Ui;
using IXVEVO.ActionCenterVm.DataStructures;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.CoreVm.Converters;

using PageId = IXVEVO.ExtensionViewModels.CommonUi.PageId;
using static Pdsmq.Api;
using IXVEVO.Diagnostics.Abstractions;
using HpConnected.Portable;

namespace IXVEVO.ExtensionsVm.ActionCenter
{
    /// <summary>
    /// Methods share state through fields: _actionCenterStorage is replaced by each LoadAlertData
    /// call and read by the click, grouping and acknowledgement methods, so those rely on Init or
    /// LoadAlertData having run first.
    /// </summary>
    public class ActionCenterViewModel : BindableBase, IVirtualAgentVm
    {
        /// <summary>
        /// Supplies the selected device in Init and the DeviceOperationService used for
        /// acknowledgements and product info; the constructor rejects null.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Passed to every ActionCenterStorage created here; the constructor stores it without a
        /// null check.
        /// </summary>
        private readonly IHPFileSystem _fileSystem;

        /// <summary>
        /// Performs page navigation for the EWS, supply, maintenance and diagnose handlers; it is
        /// set by Init, not by the constructor.
        /// </summary>
        private IShellTitleBar _shellTitleBar;
        private IDeviceStatus _deviceStatus;
        private IConnectionHelper _connectionHelper;
        /// <summary>
        /// Resolves the localized strings for the device state title and subtitle, and is handed to
        /// each ActionViewRec.
        /// </summary>
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
        private ICommonUiHelper _commonUiHelper;
        private ISystemInfo _systemInfo;
        private IShopForSuppliesVm _shopForSuppliesVm;
        private ISupportViewModel _supportViewModel;
        private IHPLauncher _launcher;

        /// <summary>
        /// Null until the first LoadAlertData with a device, then replaced by a freshly loaded
        /// instance on each call.
        /// </summary>
        private ActionCenterStorage _actionCenterStorage;
        /// <summary>
        /// Set from Init's deviceVm argument through an 'as' cast, so an IDeviceVm that is not a
        /// DeviceVm leaves it null and turns off status updates, the state icon and the
        /// PropertyChanged subscription.
        /// </summary>
        private DeviceVm _deviceVm;
        /// <summary>
        /// Most recent alert table taken from the DeviceVm's PrinterStatus in ProcessDeviceUpdate;
        /// acknowledgements look alerts up in it, so they find nothing before the first status
        /// update.
        /// </summary>
        private ProductAlertTable _prodAlertTable;
        /// <summary>
        /// Optional; without it HelpButtonClickHandler runs with test mode off.
        /// </summary>
        private IDeveloperSettings _devSettings;
        /// <summary>
        /// Modification number of the last alert table merged, starting at 0; ProcessDeviceUpdate
        /// merges only when a table's number differs from it.
        /// </summary>
        private uint _alertTableModNum;
        /// <summary>
        /// Created in the constructor and used by SetDeviceStateIcon to word the title for error
        /// and warning states.
        /// </summary>
        private StatusHelper _statusHelper;
        private IAppSettings _appSettings;
        /// <summary>
        /// Optional for CheckOnlineStatus; when null the diagnose button stays hidden.
        /// </summary>
        private IHPDiagnostics _hpDiagnostics;
        // ---- Properties ----- //

        public ILogHelper Logger { get; set; }
        /// <summary>
        /// Set by Init from the device manager's selected item; it is null when that item is not a
        /// SmartAppDeviceDataContract, and then no alert data is loaded.
        /// </summary>
        public SmartAppDeviceDataContract CurrentDevice { get; set; }
        public string CurrentDeviceModelName { get { return CurrentDevice?.ModelName; } }

        private bool _waitingForData = false;
        /// <summary>
        /// True while LoadAlertData rebuilds the rows and while the fallback support page is
        /// launched from the help button.
        /// </summary>
        public bool WaitingForData
        {
            get { return this._waitingForData; }
            set { SetProperty(ref this._waitingForData, value); }
        }
        private bool _deviceUpdateInProgress = false;
        /// <summary>
        /// Guards TriggerDeviceUpdate against overlapping refreshes; it is set there and cleared by
        /// OnDeviceVmPropertyChanged, Init and Term.
        /// </summary>
        public bool DeviceUpdateInProgress
        {
            get { return this._deviceUpdateInProgress; }
            set { SetProperty(ref this._deviceUpdateInProgress, value); }
        }


        private bool _showDeviceStateImage;
        /// <summary>
        /// Computed in CheckOnlineStatus from whether the list is empty; LoadAlertData hides it
        /// while loading and a delete that empties the list shows it again.
        /// </summary>
        public bool ShowDeviceStateImage
        {
            get { return _showDeviceStateImage; }
            set { SetProperty(ref _showDeviceStateImage, value); }
        }
        private bool _showDiagnoseBtn;
        /// <summary>
        /// True only when the list is empty, the device is offline and diagnostics report an
        /// associated device record.
        /// </summary>
        public bool ShowDiagnoseBtn
        {
            get { return _showDiagnoseBtn; }
            set { SetProperty(ref _showDiagnoseBtn, value); }
        }

        private ObservableCollection<ActionViewRec> _actionCenterList = new ObservableCollection<ActionViewRec>();
        /// <summary>
        /// Rebuilt in place by CreateViewRecords, which clears and refills this same collection
        /// rather than assigning a new one.
        /// </summary>
        public ObservableCollection<ActionViewRec> ActionCenterList
        {
            get { return this._actionCenterList; }
            set { SetProperty(ref this._actionCenterList, value); }
        }

        private ActionViewRec _lastSelectedItem = new ActionViewRec();
        /// <summary>
        /// Row whose details are shown; when nothing is selected it is reset to a new empty
        /// ActionViewRec rather than to null.
        /// </summary>
        public ActionViewRec LastSelectedItem
        {
            get { return this._lastSelectedItem; }
            set { SetProperty(ref this._lastSelectedItem, value); }
        }

        private int _lastSelectedIndex = -1;
        /// <summary>
        /// Index into ActionCenterList of the row that carries the ShowAsSelected display flag.
        /// </summary>
        public int LastSelectedIndex
        {
            get { return this._lastSelectedIndex; }
            set
            {
                // Out-of-range values, including -1, are ignored entirely, so the stored index and
                // the highlight keep their previous state.
                if (value >= 0 && value < this.ActionCenterList.Count)
                {
                    // Kept before SetProperty overwrites the field, so the flag can be removed
                    // from the row that had it.
                    int oldSelectedIndex = _lastSelectedIndex;

                    SetProperty(ref this._lastSelectedIndex, value);
                    // The highlight is moved even when the index is unchanged, as a reload rebuilds
                    // the rows without it.
                    if (oldSelectedIndex >= 0 && oldSelectedIndex < this.ActionCenterList.Count)
                    {
                        // When old and new index are equal, this clear is followed by the set
                        // below, so the row still ends up flagged.
                        this.ActionCenterList[oldSelectedIndex].DisplayFlags &= ~ (uint) ActionViewRec.UserViewUpdatesEnum.ShowAsSelected;
                    }

                    if (this._lastSelectedIndex >= 0 && this._lastSelectedIndex < this.ActionCenterList.Count)
                    {
                        // Example: moving from 2 to 0 clears the flag on row 2 and sets it on row
                        // 0; all other DisplayFlags bits of both rows stay as they were.
                        this.ActionCenterList[this._lastSelectedIndex].DisplayFlags |= (uint)ActionViewRec.UserViewUpdatesEnum.ShowAsSelected;
                    }
                }
            }
        }
        private bool _showBitTriggerMoreInfoMessage = false;
        /// <summary>
        /// Set by MoreInfoClickHandler; no method in this class sets it back to false.
        /// </summary>
        public bool ShowBitTriggerMoreInfoMessage
        {
            get { return this._showBitTriggerMoreInfoMessage; }
            set { SetProperty(ref this._showBitTriggerMoreInfoMessage, value); }
        }

        private string _moreInfoMessage = String.Empty;
        public string MoreInfoMessage
        {
            get { return this._moreInfoMessage; }
            set { SetProperty(ref this._moreInfoMessage, value); }
        }
        
        // Left Panel 
        public string DeviceImage
        {
            get
            {
                // Returns null until Init has supplied a DeviceVm.
                if (_deviceVm == null)
                {
                    return null;
                }
                return _deviceVm.DeviceImageLarge;
            }
        }

        private string _deviceStateTitle = "";
        /// <summary>
        /// Written by SetDeviceStateIcon, either from localized resources or from StatusHelper.
        /// </summary>
        public string DeviceStateTitle
        {
            get { return _deviceStateTitle; }
            set { SetProperty(ref _deviceStateTitle, value); }
        }
        private string _deviceStateSubtitle = "";
        public string DeviceStateSubtitle
        {
            get { return _deviceStateSubtitle; }
            set { SetProperty(ref _deviceStateSubtitle, value); }
        }
        private Stream _deviceStateIcon = null;
        /// <summary>
        /// Copied from the DeviceVm's DeviceStatusIcon on each SetDeviceStateIcon call that finds a
        /// printer status.
        /// </summary>
        public Stream DeviceStateIcon
        {
            get { return _deviceStateIcon; }
            set { SetProperty(ref _deviceStateIcon, value); }
        }

        /// <summary>
        /// Maps an alert's marker color string to the supply color enum for AcknowledgeSupplyAlert;
        /// the default comparer matches keys case-sensitively, and a color not listed here means no
        /// acknowledgement is sent.
        /// </summary>
        private Dictionary<string, ConsumableLableCodesEnum> _mapMarkerColorToSupplyColor = new Dictionary<string, ConsumableLableCodesEnum>()
        {
            { "Cyan", ConsumableLableCodesEnum.Cyan },
            { "Magenta", ConsumableLableCodesEnum.Magenta },
            { "Yellow", ConsumableLableCodesEnum.Yellow },
            { "Black", ConsumableLableCodesEnum.Black },
            { "PhotoBlack", ConsumableLableCodesEnum.PhotoBlack },
            { "CyanMagentaYellow", ConsumableLableCodesEnum.CyanMagentaYellow }
        };

        /// <summary>
        /// Maps a supply's SupplyType string to the alert consumable type; AcknowledgeSupplyAlert
        /// uses the enum's default for any other string, so such a supply matches only alerts whose
        /// type is that default.
        /// </summary>
        private Dictionary<string, AlertDetailsConsumableTypeEnum> _mapSupplyTypeStringToEnum = new Dictionary<string, AlertDetailsConsumableTypeEnum>()
        {
            { "ink", AlertDetailsConsumableTypeEnum.Ink },
            { "inkCartridge", AlertDetailsConsumableTypeEnum.InkCartridge },
            { "inkTank", AlertDetailsConsumableTypeEnum.InkTank }
        };

        // ---- Constructor ---- //
        public ActionCenterViewModel(IDeviceManager deviceManager, IDeviceStatus deviceStatus,
            IConnectionHelper connectionHelper, IHPFileSystem fileSystem, ISystemInfo systemInfo, IAppSettings appSettings,
            ILogHelper logHelper)
            : base(PageId.ActionCenter, PageId.PrinterInfoMaster)
        {
            // Five dependencies are required and checked in turn; fileSystem and logHelper are
            // stored without a check, and every logging call uses the null-conditional operator,
            // so a null logger is tolerated.
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }
            _deviceManager = deviceManager;
            if (deviceStatus == null)
            {
                throw new ArgumentNullException("deviceStatus");
            }
            _deviceStatus = deviceStatus;
            if (connectionHelper == null)
            {
                throw new ArgumentNullException("connectionHelper");
            }
            _connectionHelper = connectionHelper;
            if (systemInfo == null)
            {
                throw new ArgumentNullException("systemInfo");
            }
            _systemInfo = systemInfo;
            if (appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }
            
            _appSettings = appSettings;

            _fileSystem = fileSystem;
            Logger = logHelper;
            // StatusHelper is created here rather than injected, so every instance has one.
            _statusHelper = new StatusHelper();
        }

        // ---- Functions ---- //
        public async System.Threading.Tasks.Task<bool> Init(IShellTitleBar shellTitleBar, ICommonUiHelper commonUiHelper,
            IShopForSuppliesVm shopForSuppliesVm, ISupportViewModel supportViewModel, IHPLauncher launcher, HPResourceInstance.Abstractions.IResourceInstance resourceInstance,
            INavigationService navigationService, IHPDiagnostics hpDiagnostics, object optionalLaunchArg = null, IDeveloperSettings devSettings = null, IDeviceVm deviceVm = null)
        {
            // Wires the services the constructor does not take; the click handlers, navigation and
            // state text all depend on this having run first.
            Navigation = navigationService;
            _resourceInstance = resourceInstance;
            _shellTitleBar = shellTitleBar;
            _commonUiHelper = commonUiHelper;
            _shopForSuppliesVm = shopForSuppliesVm;
            _supportViewModel = supportViewModel;
            _launcher = launcher;
            _devSettings = devSettings;
            _hpDiagnostics = hpDiagnostics;
            _deviceVm = deviceVm as DeviceVm;

            // Clears any in-progress flag left from an earlier session so the TriggerDeviceUpdate
            // call below is not skipped.
            DeviceUpdateInProgress = false;
            String sToastMessage = String.Empty;
            // Only a string launch argument is used, as a toast message that can select a row;
            // other types are only logged.
            if (optionalLaunchArg != null)
            {
                if (optionalLaunchArg is String)
                {
                    sToastMessage = (String)optionalLaunchArg;
                }
                Logger?.LogInfo(LogLevel.Info, "ActionCenterVm.Init optionalLaunchArg: " + optionalLaunchArg.ToString());
            }
            else
            {
                Logger?.LogInfo(LogLevel.Info, "ActionCenterVm.Init optionalLaunchArg: null");
            }

            // Starts true and only LoadAlertData can change it, so an offline or missing device
            // still reports success.
            bool bLoaded = true;
            CurrentDevice = this._deviceManager?.SelectedItem as SmartAppDeviceDataContract;
            // Clearing here means an offline device ends with an empty list, which
            // CheckOnlineStatus turns into the device state image.
            ActionCenterList.Clear();

            if (CurrentDevice != null)
            {
                // Order matters: rows must exist before the toast lookup can match one, and
                // TriggerDeviceUpdate is not awaited, so its status change may arrive later
                // through OnDeviceVmPropertyChanged.
                if (CurrentDevice.IsOnline)
                {
                    bLoaded = await LoadAlertData();
                    TriggerDeviceUpdate();
                    FindPossibleToastMessageEntry(sToastMessage);
                }
                await CheckOnlineStatus();
            }
            
            if (_deviceVm != null)
            {
                // Removing before adding keeps a repeated Init from subscribing the handler twice.
                _deviceVm.PropertyChanged -= OnDeviceVmPropertyChanged;
                _deviceVm.PropertyChanged += OnDeviceVmPropertyChanged;
            }            

            return bLoaded;
        }

        public void Term()
        {
            // Undoes the subscription from Init so the DeviceVm no longer calls back into this
            // instance.
            if (_deviceVm != null)
            {
                _deviceVm.PropertyChanged -= OnDeviceVmPropertyChanged;
            }
            DeviceUpdateInProgress = false;
            return;
        }

        private async Task CheckOnlineStatus()
        {
            // The image shows exactly when there are no rows, whatever the device state.
            ShowDeviceStateImage = ActionCenterList.Count == 0;
            // Diagnostics are queried only for an empty list on an offline device; every other
            // case hides the diagnose button.
            if (ShowDeviceStateImage && !CurrentDevice.IsOnline && this._hpDiagnostics != null)
            {
                var deviceDataContract= await _hpDiagnostics.CheckIfDeviceIsAssociated(CurrentDevice);
                // Any non-null record from CheckIfDeviceIsAssociated is enough to show the button.
                ShowDiagnoseBtn = deviceDataContract != null;
            }            
            else
            {
                ShowDiagnoseBtn = false;
            }    
            return;
        }

        private void FindPossibleToastMessageEntry(String sToastMessage)
        {
            // A null or empty message selects nothing and leaves the selection made by
            // LoadAlertData.
            if (!String.IsNullOrEmpty(sToastMessage))
            {
                // ToastIORefxRef turns the message into candidate IORefs; a null result means no
                // mapping, and nothing is selected.
                List<uint> iorefs = ToastIORefxRef.ToastIORefs(sToastMessage);
                Logger?.LogInfo(LogLevel.Info, "FindPossibleToastMessageEntry: " + sToastMessage);
                if (iorefs != null)
                {
                    // Picks the first row, in list order, whose IORef is among the candidates;
                    // e.g. candidates {12, 40} and rows with IORefs 40 then 12 select index 0.
                    for (int i = 0; i < this.ActionCenterList.Count; i++)
                    {
                        var entry = this.ActionCenterList[i];
                        uint iorefCheck = entry.IORef;
                        if (iorefs.Contains(iorefCheck))
                        {
                            LastSelectedIndex = i;
                            LastSelectedItem = entry;
                            Logger?.LogInfo(LogLevel.Info, "IORef present: " + iorefCheck.ToString());
                            break;
                        }
                    }
                }
            }
        }

        private string CreateCartridgeList(uint IORef)
        {
            string sRet = String.Empty;
            // Walks every storage entry, not just displayed rows, so all entries sharing the IORef
            // contribute their cartridge.
            foreach (var entry in _actionCenterStorage.Entries)
            {
                if(entry.IORef == IORef)
                {
                    // Create a string list of all the cartridges so we can show them in the supply management text.
                    if (sRet.Length > 0)
                    {
                        sRet += ",";
                    }
                    sRet += entry.Cartridge;
                    // Marking each contributor makes CreateViewRecords skip the later entries with
                    // this IORef, so one row stands for the group. Example: entries e1, e2, e3
                    // with IORef 7 and cartridges K, C, M give e1's row the text "K,C,M" and leave
                    // e2 and e3 without rows.
                    entry.SetFlag(32768u);
                }
            }
            return sRet;
        }

        private static bool BIT_SET(uint Mask, uint Bit)
        {
            // True only when every bit of Bit is set in Mask: BIT_SET(6, 4) is true, BIT_SET(6, 5)
            // is false, and a Bit of 0 always gives true.
            return (bool)((Mask & Bit) == Bit);
        }

        public void CreateViewRecords(ICommonUiHelper commonUiHelper)
        {
            // Passes false for the 32768 marker on all entries before the rebuild, since
            // CreateCartridgeList sets that marker during the loop and entries carrying it are
            // skipped.
            this._actionCenterStorage.SetFlagAllEntries(32768u, false, false);
            ActionCenterList.Clear();
            foreach (var entry in this._actionCenterStorage.Entries)
            {
                // A record is built for every entry, but only those passing the checks below are
                // added to the list.
                ActionViewRec avr = new ActionViewRec(entry.IORef, entry.ID, commonUiHelper, this._resourceInstance, entry.Severity, entry.Priority, entry.UserActions);
                // Entries with IORef 0 never produce a row.
                if (avr.IORef > 0)
                {
                    // Storage flag 4 puts the IORef into TestDisplay, which
                    // ViewInformationClickHandler later reads as test mode.
                    if (_actionCenterStorage.IsFlagSet(4u))
                    {
                        avr.TestDisplay = avr.IORef.ToString();
                    }

                    // Entries carrying 64, which idDelete stores, or 32768, set by an earlier
                    // entry's cartridge grouping in this same pass, are left out.
                    if (!entry.IsFlagSet(64u) && !entry.IsFlagSet(32768u))
                    {
                        // With storage flag 1 set no grouping runs, so no 32768 marker is set and
                        // entries sharing an IORef each get their own row.
                        if (!_actionCenterStorage.IsFlagSet(1u))
                        {
                            // Get the list of cartridges that are concatenated to this entry.
                            avr.CartridgeListText = CreateCartridgeList(avr.IORef);
                        }

                        // Entries the user has already opened are shown as viewed.
                        avr.DisplayFlags = (uint)(BIT_SET(entry.Flags, 512u) ? ActionViewRec.UserViewUpdatesEnum.ViewedByUser : ActionViewRec.UserViewUpdatesEnum.None);

                        ActionCenterList.Add(avr);
                    }
                }
            }
        }

        /// <summary>
        /// Load alert immediately, also send a message to refresh the data.
        /// </summary>
        public async Task<bool> LoadAlertData()
        {
            bool bSuccess = false;
            string funcName = "ActionCenter.LoadAlertData: ";
            // Captured before the rows are rebuilt, so the same alert can be reselected even if
            // its position in the list changes.
            uint selectedIORef = LastSelectedItem != null ? LastSelectedItem.IORef : 0;
            int selectedIndex = -1;
            WaitingForData = true;

            // We stop showing the device state image, so we can be more informative to the end user
            // so they understand things are taking place.
            //  1. We are both waiting for data
            //  2. We will be updating the device/printer
            ShowDeviceStateImage = false;
            if (this.CurrentDevice != null)
            {
                // A new storage object is created and loaded from file on every call, replacing
                // the previous instance and whatever it held in memory.
                this._actionCenterStorage = new ActionCenterStorage(this._fileSystem, this.CurrentDevice.ModelName, this.CurrentDevice.SerialNumber);
                await this._actionCenterStorage.Load(false);
                // The result reflects only that a device was present.
                bSuccess = true;
            }

            // create view-records
            if (this._actionCenterStorage != null)
            {
                // If CurrentDevice is null, the previous storage, if any, is rebuilt into rows
                // here while the method still returns false; entries are marked as seen before the
                // rows are built and the result saved.
                this._actionCenterStorage.MarkEntriesAsSeenByUser();
                CreateViewRecords(this._commonUiHelper);
                await this._actionCenterStorage.Save();
                // Looks for the remembered IORef among the new rows; if it is gone, or there was
                // none, the first row is chosen below.
                if (this.ActionCenterList.Count > 0 && selectedIORef != 0)
                {
                    for (int i = 0; i < this.ActionCenterList.Count; i++)
                    {
                        if (this.ActionCenterList[i].IORef == selectedIORef)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
            }

            if (selectedIndex < 0 && this.ActionCenterList.Count > 0)
            {
                selectedIndex = 0;
            }

            // The item is assigned before the index; with an empty list the index setter ignores
            // -1, so the old index value remains while the item becomes a new empty record.
            LastSelectedItem = (selectedIndex >= 0) ? this.ActionCenterList[selectedIndex] : new ActionViewRec();
            LastSelectedIndex = selectedIndex;
            if (this.ActionCenterList.Count <= 0)
            {
                Logger?.LogInfo(LogLevel.Info, funcName + "No displayable notifications");
            }

            WaitingForData = false;        

            return bSuccess;
        }

        /// <summary>
        /// Static, so it is shared by all callers of CheckActionCenterNotification, whatever device
        /// they pass.
        /// </summary>
        private static bool bProcessingCheck = false;

        /// <summary>
        /// Check for current unseen items in the Action Center.
        /// 
        /// Returns number of current unseen notifications
        /// </summary>
        public static async Task<int> CheckActionCenterNotification(SmartAppDeviceDataContract device, IDeviceStatus deviceStatus, IHPFileSystem fileSystem)
        {
            int iCount = 0;
            // A call that arrives while another is still inside its awaits returns 0 at once
            // without reading storage.
            if (!bProcessingCheck)
            {
                bProcessingCheck = true;

                if (deviceStatus != null && device != null)
                {
                    string modelName = device.ModelName;
                    string serialNumber = device.SerialNumber;
                    ProductAlertTable prodAlertTable = deviceStatus.AlertTable;

                    if (prodAlertTable != null)
                    {
                        var actionCenterStorage = new ActionCenterStorage(fileSystem, modelName, serialNumber);
                        // The write time is read before Load; DateTime.MinValue here causes an
                        // immediate Save after loading.
                        var oldLastwrittetime = await actionCenterStorage.GetLastWriteTime();
                        await actionCenterStorage.Load(false);

                        if (oldLastwrittetime == DateTime.MinValue)
                        {
                            await actionCenterStorage.Save();
                        }
                        //
                        // If alert checking was intentionally disabled, don't update DB or cause device updates.
                        //
                        if (!BIT_SET(actionCenterStorage.Flags, 1u))
                        {
                            // A second storage is built from the device's live alert table and
                            // merged into the loaded one, which is saved only when Update reports
                            // a change.
                            var actionCenterStorageNew = new ActionCenterStorage(fileSystem, modelName, serialNumber, prodAlertTable, device);
                            if (actionCenterStorage.Update(actionCenterStorageNew))
                            {
                                await actionCenterStorage.Save();
                            }
                        }
                        // The count is taken even when storage flag 1 skipped the merge, so the
                        // stored entries still produce a count.
                        iCount = actionCenterStorage.GetAlertIndicatorCount(16u);

                    }
                }
                bProcessingCheck = false;
            }
            return iCount;
        }

        private void SetDeviceStateIcon()
        {
            // Nothing is written when there is no DeviceVm or printer status, so the panel keeps
            // its previous text.
            if (_deviceVm != null && _deviceVm.PrinterStatus != null)
            {
                var supportedStatus = _deviceVm.PrinterStatus.SupportedCurrentStatus;
                DeviceStateIcon = _deviceVm.DeviceStatusIcon;

                if (supportedStatus != StatusType.Offline)
                {
                    // Without an alert table or a non-empty status list, a reachable device is
                    // reported as having no details available.
                    if (_deviceVm.PrinterStatus.AlertTable != null && _deviceVm.PrinterStatus.ProductStatusList != null && _deviceVm.PrinterStatus.ProductStatusList.Count > 0)
                    {
                        // NotReady states reuse the Offline wording; icon states outside the three
                        // groups tested here leave the title and subtitle unchanged.
                        if (_deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.NotReady ||
                            _deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.CloudNotReady)
                        {
                            DeviceStateTitle = _resourceInstance.GetString("Offline");
                            DeviceStateSubtitle = _resourceInstance.GetString("UnreachableOrOff");
                        }
                        else if (_deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.Ready ||
                                 _deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.CloudReady)
                        {
                            DeviceStateTitle = _resourceInstance.GetString("Ready");
                            DeviceStateSubtitle = _resourceInstance.GetString("AvailToRecvFiles");
                        }
                        else if (_deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.Error || _deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.Warning ||
                                 _deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.CloudError || _deviceVm.DeviceStatusIconState == DeviceStatusIconEnum.CloudWarning)
                        {
                            // For error and warning states the title comes from StatusHelper, fed
                            // with the details of alerts whose category equals the current status.
                            string consumableType = null;
                            ProductAlertDetails alertDetails = null;
                            List<ProductAlert> productAlertsList = _deviceVm.PrinterStatus.AlertTable?.ProductAlertsList;

                            if (productAlertsList != null && productAlertsList.Count > 0)
                            {
                                // The loop has no break, so when several alerts match, the last
                                // one's details win, and a consumable type not handled by the
                                // switch keeps the value from an earlier match, or null.
                                foreach (var alert in productAlertsList)
                                {
                                    if (IORefRec.CategoryIDFromAlertID(alert.ProductStatusAlertId) == supportedStatus)
                                    {
                                        alertDetails = alert.ProductAlertDetails;
                                        switch (alert.ProductAlertDetails.AlertDetailsConsumableType)
                                        {
                                            case AlertDetailsConsumableTypeEnum.InkCartridge:
                                            case AlertDetailsConsumableTypeEnum.Ink:
                                                consumableType = "ink";
                                                break;
                                            case AlertDetailsConsumableTypeEnum.TonerCartridge:
                                            case AlertDetailsConsumableTypeEnum.PrintCartridge:
                                                consumableType = "toner";
                                                break;
                                            case AlertDetailsConsumableTypeEnum.InkTank:
                                                consumableType = "inkTank";
                                                break;
                                            case AlertDetailsConsumableTypeEnum.ImageDrum:
                                                consumableType = "imageDrum";
                                                break;
                                        }
                                    }
                                }
                            }
                            // StatusHelper receives null details and type when no alert matched;
                            // the subtitle is cleared in every error or warning case.
                            DeviceStateTitle = _statusHelper?.GetString(supportedStatus, null, alertDetails, consumableType);
                            DeviceStateSubtitle = string.Empty;
                        }
                    }
                    else
                    {
                        // Two resource strings are joined with two spaces into one subtitle.
                        DeviceStateTitle = _resourceInstance.GetString("DetailsUnavailable");
                        DeviceStateSubtitle = _resourceInstance.GetString("StatusNotAvailable") + "  " + _resourceInstance.GetString("IfRemoteCheckPrinter");
                    }
                }
                else
                {
                    DeviceStateTitle = _resourceInstance.GetString("Offline");
                    DeviceStateSubtitle = _resourceInstance.GetString("UnreachableOrOff");
                }
            }
        }


        private async void OnDeviceVmPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // args may be null, in which case the name is null and nothing beyond the log line
            // runs.
            string fname = args?.PropertyName;
            Logger?.LogInfo(LogLevel.Verbose, "OnDeviceVmPropertyChanged " + fname);

            // Only PrinterStatus changes trigger processing; other DeviceVm properties are logged
            // and ignored.
            if (fname == "PrinterStatus")
            {
                try
                {
                    // The handler is async void, so exceptions are caught here instead of escaping
                    // to the code that raised the event.
                    await ProcessDeviceUpdate();
                }
                catch (Exception ex)
                {
                    Logger?.LogException($"OnDeviceVmPropertyChanged: LastSelectedIndex={LastSelectedIndex}, " +
                        $"(LastSelectedItem != null)={(LastSelectedItem != null)}", ex);
                }
                finally
                {
                    // This is where a refresh started by TriggerDeviceUpdate is marked finished,
                    // whether processing succeeded or threw.
                    DeviceUpdateInProgress = false;
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: callers do not wait for it, and errors only reach the log.
        /// </summary>
        public async void TriggerDeviceUpdate(bool bUpdateSupplies = false)
        {
            try
            {
                // Skipped while a refresh is in progress or when storage flag 1 is set; with no
                // storage loaded yet the refresh still runs.
                if (!DeviceUpdateInProgress)
                {
                    if (_actionCenterStorage == null || !BIT_SET(_actionCenterStorage.Flags, 1u))
                    {
                        DeviceUpdateInProgress = true;
                        if (_deviceVm != null)
                        {
                            // The in-progress flag is not cleared here; it stays set until the
                            // resulting PrinterStatus change reaches OnDeviceVmPropertyChanged, or
                            // until Init or Term.
                            await _deviceVm.UpdateDeviceStatus(false);
                            // Supplies are refreshed only when asked for, as after a successful
                            // acknowledgement.
                            if (bUpdateSupplies)
                            {
                                await _deviceVm.UpdateDeviceSupplies();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogException($"TriggerDeviceUpdate: LastSelectedIndex={LastSelectedIndex}, " +
                    $"(LastSelectedItem != null)={(LastSelectedItem != null)}", ex);
            }
        }

        public async Task<bool> ProcessDeviceUpdate()
        {
            var bChanged = false;

            try
            {
                // The state text is refreshed on every call, even when the alert table is
                // unchanged.
                SetDeviceStateIcon();

                if (_deviceVm != null && _deviceVm.PrinterStatus != null)
                {
                    // When the DeviceVm has no status, the previously stored table is reused.
                    _prodAlertTable = _deviceVm.PrinterStatus.AlertTable;
                }

                if (_prodAlertTable != null)
                {
                    var alertTableNumUint = 0U;

                    // TryParse leaves 0 on failure, so an unparsable number compares like a table
                    // numbered 0. Example: last merged 17, a new table "18" is merged, and a later
                    // table still at "18" is skipped.
                    UInt32.TryParse(this._prodAlertTable.StrModificationNumber, out alertTableNumUint);
                    if (alertTableNumUint != this._alertTableModNum)
                    {
                        var actionCenterStorageNew = new ActionCenterStorage(this._fileSystem, CurrentDevice.ModelName, CurrentDevice.SerialNumber,
                            _prodAlertTable, CurrentDevice);
                        // Recorded before the merge, so a table whose merge changes nothing, or
                        // finds no storage, is not merged again.
                        this._alertTableModNum = alertTableNumUint;

                        // With no storage loaded yet the null-conditional yields false and nothing
                        // is saved or reloaded.
                        if (_actionCenterStorage?.Update(actionCenterStorageNew) ?? false)
                        {
                            await _actionCenterStorage.Save();
                            // Reloads from the file just saved and rebuilds the rows, keeping the
                            // selection by IORef where possible.
                            await LoadAlertData();
                            // Because the entry data is changed, the notification numbers have been changed.
                            bChanged = true;
                        }
                    }
                }
                // Runs after any reload so the state image and diagnose button follow the new row
                // count.
                await CheckOnlineStatus();
            }
            catch (Exception ex)
            {
                // A failure anywhere above is logged and reported as no change.
                Logger?.LogException("ProcessDeviceUpdate", ex);
            }
            return bChanged;
        }

        private async Task<bool> AcknowledgeSupplyAlert(ProductAlert productAlert)
        {
            bool bSucceeded = false;
            Logger?.LogEnter();
            if (productAlert != null)
            {

                // Storage flag 16 turns off sending acknowledgements; the result then stays false.
                if (!BIT_SET(_actionCenterStorage.Flags, 16u))
                {
                    // Only alerts whose marker color is one of the six mapped names can be
                    // acknowledged here.
                    if (productAlert.ProductAlertDetails.AlertDetailsMarkerColor != null &&
                        _mapMarkerColorToSupplyColor.ContainsKey(productAlert.ProductAlertDetails.AlertDetailsMarkerColor))
                    {
                        var consumableColor = _mapMarkerColorToSupplyColor[productAlert.ProductAlertDetails.AlertDetailsMarkerColor];

                        // Candidates are the device's supplies with pending action data whose
                        // color and mapped type both match the alert.
                        List<SupplyData> supplies = CurrentDevice.Supplies;
                        if (supplies.Count > 0)
                        {
                            foreach (var supply in supplies)
                            {
                                if (supply.PendingActionData != null)
                                {
                                    AlertDetailsConsumableTypeEnum supplyType = _mapSupplyTypeStringToEnum.ContainsKey(supply.SupplyType) ?
                                        _mapSupplyTypeStringToEnum[supply.SupplyType] : default(AlertDetailsConsumableTypeEnum);

                                    if (supply.PendingActionData.SupplyColor == consumableColor &&
                                        supplyType == productAlert.ProductAlertDetails.AlertDetailsConsumableType)
                                    {
                                        // A new action object is filled from the supply's pending
                                        // data, so SelectedAction is set without touching the
                                        // supply's own record.
                                        var actionData = new PendingConsumableActionData();
                                        actionData.AcknowledgementType = supply.PendingActionData.AcknowledgementType;
                                        actionData.SupplyColor = supply.PendingActionData.SupplyColor;
                                        actionData.SupplyState = supply.PendingActionData.SupplyState;
                                        actionData.SupportMsg = supply.PendingActionData.SupportMsg;
                                        actionData.DefaultAction = supply.PendingActionData.DefaultAction;

                                        // Example: a DefaultAction of Unknown sends Acknowledge;
                                        // any other default is sent as the selected action.
                                        if (actionData.DefaultAction != ConsumableStateActionEnum.Unknown)
                                        {
                                            actionData.SelectedAction = supply.PendingActionData.DefaultAction;
                                        }
                                        else
                                        {
                                            // If there is not default action, just select, acknowledge
                                            actionData.SelectedAction = ConsumableStateActionEnum.Acknowledge;
                                        }

                                        try
                                        {
                                            // A cancellation is logged and counts as failure;
                                            // other exceptions leave this method and are caught by
                                            // AcknowledgeAlert.
                                            bSucceeded = await _deviceManager.DeviceOperationService.SendConsumableConfigDynAck(CurrentDevice, actionData);
                                        }
                                        catch (OperationCanceledException ex)
                                        {
                                            Logger?.LogException("", ex);
                                        }
                                        string sLog = String.Format("AcknowledgeSupplyAlert: {0}, {1} - bSucceeded: {2}",
                                            productAlert.ProductStatusAlertId.ToString(), actionData.SelectedAction.ToString(), bSucceeded.ToString());
                                        Logger?.LogInfo(LogLevel.Debug, sLog);

                                        // Only the first matching supply is acknowledged, whether
                                        // or not the send succeeded.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Logger?.LogExit();
            return bSucceeded;
        }

        private async Task<bool> AcknowledgeStatusAlert(ProductAlert productAlert, UserAction userAction)
        {
            bool bSucceeded = false;

            if (productAlert != null)
            {
                // Same storage flag 16 check as for supply alerts.
                if (!BIT_SET(_actionCenterStorage.Flags, 16u))
                {
                    List<UserAction> list = new List<UserAction>();
                    list.Add(userAction);
                    // The user's choice is written into the alert object from the shared alert
                    // table, replacing any earlier action list, before the alert is sent.
                    productAlert.ProductAlertDetails.AlertDetailUserActionType = list;
                    try
                    {
                        bSucceeded = await _deviceManager.DeviceOperationService.SendAlertActionAcknowledgment(CurrentDevice, productAlert);
                    }
                    catch (OperationCanceledException ex)
                    {
                        Logger?.LogException("", ex);
                    }
                    string sLog = String.Format("AcknowledgeStatusAlert: {0}, {1} - bSucceeded: {2}",
                        productAlert.ProductStatusAlertId.ToString(), userAction.ToString(), bSucceeded.ToString());
                    Logger?.LogInfo(LogLevel.Debug, sLog);
                }
            }
            return bSucceeded;
        }

        public void OnDiagnoseAndFix()
        {
            Logger?.LogEnter();
            // Navigates only when a DeviceVm with a model is present; otherwise the click does
            // nothing.
            if(_deviceVm != null && _deviceVm.DeviceModel != null)
            {
                var args = new IXVEVO.ExtensionsVm.ExtensionBase.ExtensionCommandEventArgs()
                {
                    LaunchFrom = "Status",
                    Action = "StartPSDr"
                };
                _shellTitleBar.NavigateTo(PageId.DiagnoseAndFix, args);
            }
            Logger?.LogExit();
            return;
        }

        private async Task<bool> AcknowledgeAlert(ProductStatusAlertIDEnum productStatusAlertId, UserAction userAction, ProductAlertTable prodAlertTable)
        {
            int attemptCount = 0;
            int successCount = 0;

            // An absent or empty table gives false without any attempt.
            if (prodAlertTable != null && prodAlertTable.ProductAlertsList != null && prodAlertTable.ProductAlertsList.Count > 0)
            {
                try
                {
                    // Every alert with the requested ID is tried, and the result is true if at
                    // least one send succeeded. Example: two matching alerts, one failing and one
                    // succeeding, return true.
                    foreach (var alert in prodAlertTable.ProductAlertsList)
                    {
                        bool bSucceeded = false;
                        if (alert.ProductStatusAlertId == productStatusAlertId)
                        {
                            attemptCount++;
                            // Dispatch depends on the alert's resource type; alerts of any other
                            // type are counted as attempted but can never succeed.
                            if (alert.ResourceType == WellKnownResources.ConsumableConfigDyn.ResourceType)
                            {
                                bSucceeded = await AcknowledgeSupplyAlert(alert);
                            }
                            else if (alert.ResourceType == WellKnownResources.ProductStatusDyn.ResourceType)
                            {
                                bSucceeded = await AcknowledgeStatusAlert(alert, userAction);
                            }
                            if (bSucceeded == true)
                            {
                                successCount++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop; successes counted before it still make the
                    // result true.
                    Logger?.LogException("AcknowledgeAlert exception: ", ex);
                }
            }
            return (successCount > 0);
        }

        private async Task<bool> AcknowledgeAlert(UserAction userAction, ActionCenterStorageEntry actionCenterStorageEntry)
        {
            bool bSucceeded = false;
            if (actionCenterStorageEntry != null)
            {
                // Looks alerts up in _prodAlertTable, which is null until ProcessDeviceUpdate has
                // seen a printer status, and then the result is false.
                bSucceeded = await AcknowledgeAlert(actionCenterStorageEntry.AlertID, userAction, _prodAlertTable);
            }
            return bSucceeded;
        }

        public async void HelpButtonClickHandler()
        {
            ProductInfoContainer productInfo = null;
            // The selection is read before any await, so a change of selection during the calls
            // below does not affect the URL.
            uint selectedIORef = (LastSelectedItem != null ? LastSelectedItem.IORef : 0);
            String url = String.Empty;
            if (_deviceVm != null && _deviceManager != null)
            {
                // Product info is delivered through the callback into a local variable.
                await _deviceManager.DeviceOperationService.GetProductInfo(_deviceVm.DeviceModel, (ProductInfoContainer value) =>
                {
                    productInfo = value;
                });
            }
            // Test mode comes from developer settings and is false when none were given.
            bool testMode = _devSettings != null ? _devSettings.IsTestMode : false;
            // No URL lookup is made without a selected alert, which sends the click to the
            // fallback below.
            if(selectedIORef != 0)
            {
                url = await OnlineHelpHelper.GetOnlineHelpURL("alert", selectedIORef, 
                    CurrentDevice, _systemInfo, _appSettings, testMode, Logger);
            }

            // A non-empty alert URL is launched directly; otherwise the support view model's page
            // is opened, with WaitingForData raised for the duration.
            if (!String.IsNullOrEmpty(url))
            {
                _launcher?.Launch(url);
            }
            else if (_supportViewModel != null)
            {
                WaitingForData = true;
                await _supportViewModel.LaunchUri();
                WaitingForData = false;
            }
        }

        public void EWSLinkClickHandler()
        {
            _shellTitleBar?.NavigateTo(PageId.PrinterHomePageEws);
        }

        public void MoreInfoClickHandler()
        {
            ShowBitTriggerMoreInfoMessage = true;
        }

        public async void ViewInformationClickHandler()
        {
            String url = String.Empty;
            uint selectedIORef = LastSelectedItem != null ? LastSelectedItem.IORef : 0;
            // Test mode here means the row shows a TestDisplay, which CreateViewRecords fills only
            // when storage flag 4 is on.
            bool bTestMode = (LastSelectedItem != null) ? (!String.IsNullOrEmpty(LastSelectedItem.TestDisplay)) : false; ;
            
            // The lookup runs even with no selection, passing IORef 0.
            url = await OnlineHelpHelper.GetBitTriggerURL(CurrentDevice, this._systemInfo, this._appSettings, selectedIORef, bTestMode, Logger);
            if (!String.IsNullOrEmpty(url))
            {
                _launcher?.Launch(url);
            }
        }

        public void ShopForSuppliesClickHandler()
        {
            // Both supply handlers navigate to the same page with the same arguments built from
            // the current DeviceVm.
            MnsDashboardExtensionArgs mnsDashboardSupplyDetailsArgs = new MnsDashboardExtensionArgs(MNSSource.PrinterStatus, _deviceVm);
            _shellTitleBar?.NavigateTo(PageId.SupplyDetail, mnsDashboardSupplyDetailsArgs);
        }

        public void SupplyDetailsClickHandler()
        {
            MnsDashboardExtensionArgs mnsDashboardSupplyDetailsArgs = new MnsDashboardExtensionArgs(MNSSource.PrinterStatus, _deviceVm);
            _shellTitleBar?.NavigateTo(PageId.SupplyDetail, mnsDashboardSupplyDetailsArgs);
        }

        public void AlignCartridgesClickHandler()
        {
            // Goes to the maintenance page without arguments.
            _shellTitleBar?.NavigateTo(PageId.ProductMaintenance);
        }

        public void TrackHyperlinkClick(uint xrefID, string id, string url)
        {
            // The storage entry supplies the IORef sent with the tracking event.
            var entry = _actionCenterStorage.FindEntry(xrefID);
            string trackingID = string.Empty;

            // Tracking happens only when a tracker instance exists and an id was given.
            if(IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance != null && !string.IsNullOrEmpty(id))
            {
                // The first two characters of the id are dropped to form the tracking ID, e.g.
                // "idHelp" becomes "Help", so ids must have at least two characters.
                trackingID = id.Substring(2);

                 var customParams = new Dictionary<string, string>
                {
                    {"ioref", entry.IORef.ToString()},
                    {"product_number", CurrentDevice.ProductNumber}
                };

                try
                {
                    // The two enrollment ids are reported as promotion ad clicks; every other id
                    // as a hyperlink click.
                    if (id.Equals("idHPInstantInkEnroll") || id.Equals("idHPInstantInkBundle"))
                    {
                       IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.AdClickedAsync(AdType.Promotion, "InstantInk", "action_center", "unknown", IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, trackingID, customParams);
                    }
                    else
                    {
                        IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.HyperlinkClickedAsync(IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, trackingID, customParams);
                    }
                }
                catch (Exception ex)
                {
                    Logger?.LogException("HyperlinkClickedAsync call asserted", ex);
                }
            }
        }

        private async Task<uint> GetTrackingFlags(ActionViewRec viewRec, ActionCenterStorageEntry entry, string id, uint peptoFlag = 0)
        {
            // Returns peptoFlag unchanged when it is non-zero and 0 otherwise; the tracker only
            // decides whether events are sent, not the returned flags.
            uint iRet = 0;

            if (peptoFlag != 0)
            {
                if (IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance != null)
                {
                    var customParams = new Dictionary<string, string>
                    {
                        {"ioref", entry.IORef.ToString()},
                        {"product_number", CurrentDevice.ProductNumber}
                    };

                    // A ButtonClicked event for 65536, 131072 or 524288 is sent only while the
                    // entry does not yet carry that flag, which UpdateEntryFlags stores
                    // afterwards. Example: the first idDelete on an entry sends ButtonClicked with
                    // "Delete"; the entry then carries 524288, so a repeat sends nothing.
                    if (!entry.IsFlagSet(peptoFlag) &&
                    (BIT_SET(peptoFlag, 65536u) || BIT_SET(peptoFlag, 131072u) ||
                     BIT_SET(peptoFlag, 524288u))
                        && IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance != null)
                    {
                        await IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.PdsmqApi.ButtonClickedAsync(IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, id.Substring(2), customParams, null);
                    }

                    // The display events under 65536 are not limited to the first use: each
                    // idEntry click sends one, chosen first by the row's supply buttons and then
                    // by which enrollment link it holds.
                    if (BIT_SET(peptoFlag, 65536u))
                    {
                        //Cta Displayed
                        if (viewRec.HasBuyNowBtn || viewRec.HasGetSuppliesBtn || viewRec.HasShopForSuppliesBtn)
                        {
                            IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(AdType.Hensel, "Supplies", "action_center", "unknown", IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, "OrderSuppliesButton", customParams);
                        }
                        else if (viewRec.LinksPresent.Contains("idHPInstantInkEnroll"))
                        {
                           IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(AdType.Promotion, "InstantInk", "action_center", "unknown", IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, "idHPInstantInkEnroll".Substring(2), customParams);
                        }else if (viewRec.LinksPresent.Contains("idHPInstantInkBundle"))
                        {
                            IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(AdType.Promotion, "InstantInk", "action_center", "unknown", IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, "idHPInstantInkBundle".Substring(2), customParams);
                        }

                    }
                    // Flags 262144 and 2097152 send a click event on every use; 1048576 sends a
                    // supplies ad click instead.
                    if (BIT_SET(peptoFlag, 262144u) || BIT_SET(peptoFlag, 2097152u))
                    {
                        IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.ButtonClickedAsync(IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, id.Substring(2), customParams);
                    }
                    else if (BIT_SET(peptoFlag, 1048576u))
                    {
                        IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance?.PdsmqApi.AdClickedAsync(AdType.Hensel, "Supplies", "action_center", "unknown", IXVEVO.AppTracking.Abstractions.TrackerSingleton.Instance.AppFlow, null, "ActionCenterMDPage", null, "OrderSuppliesButton", customParams);
                    }
                }

                iRet |= peptoFlag;
            }

            return iRet;
        }
        private async Task<uint> UpdateEntryFlags(ActionViewRec viewRec, ActionCenterStorageEntry entry, uint primaryFlag, string id, uint peptoFlag = 0)
        {
            uint iRet = 0;

            // Tracking runs before the flags are stored, so GetTrackingFlags still sees the entry
            // without peptoFlag on its first use.
            uint flagToSet = await GetTrackingFlags(viewRec, entry, id, peptoFlag);
            // Example: idEntry passes 512 and 65536, giving 66048; idEstInkLevels passes 0 and
            // 2097152, giving 2097152.
            flagToSet |= primaryFlag;
            if (flagToSet != 0)
            {
                // An entry with a non-zero IORef is flagged through the storage by IORef; one with
                // IORef 0 gets the flag set on itself.
                if (entry.IORef != 0)
                {
                    this._actionCenterStorage.SetFlagByIORef(entry.IORef, flagToSet);
                }
                else
                {
                    entry.SetFlag(flagToSet);
                }

                // Save's return value becomes the result; when both flags are 0 nothing is saved
                // and 0 is returned.
                iRet = await this._actionCenterStorage.Save();
            }
            return iRet;
        }

        public async void ElementClickHandler(uint xRefID, string id, string trackingName = null)
        {
            ActionViewRec viewRec = null;
            // The entry may be null if no storage entry has this id; the row search below is
            // independent of it.
            ActionCenterStorageEntry entry = this._actionCenterStorage.FindEntry(xRefID);

            Logger?.LogEnter();
            // Finds the row with the same XrefID; without one the click does nothing beyond
            // logging.
            for (int c = 0; c < this.ActionCenterList.Count; c++)
            {
                var entry2 = this.ActionCenterList[c];
                if (entry2 != null && entry2.XrefID == xRefID)
                {
                    viewRec = entry2;
                    break;
                }
            }
            if (viewRec != null)
            {
                if (String.IsNullOrEmpty(trackingName))
                {
                    // Defaults to the row's alert ID string when the caller gives no name.
                    trackingName = viewRec.AlertIDString;
                }
                Logger?.LogInfo(LogLevel.Debug, "Element: id=" + id);
                switch (id)
                {
                    case "idHelp":
                        // The help handler is async void and not awaited, so the flag update runs
                        // while the help lookup may still be in progress.
                        HelpButtonClickHandler();
                        await UpdateEntryFlags(viewRec, entry, 0, id, 262144u);
                        break;
                    case "idDelete":
                        if (viewRec != null && entry != null)
                        {
                            // Removing the row here and storing flag 64 means later rebuilds in
                            // CreateViewRecords keep it out as well.
                            ActionCenterList.Remove(viewRec);
                            await UpdateEntryFlags(viewRec, entry, 64u, id, 524288u);
                            // The selection is cleared; since the index setter ignores -1, only
                            // the item actually changes.
                            LastSelectedItem = new ActionViewRec();
                            LastSelectedIndex = -1;
                            if (this.ActionCenterList.Count == 0)
                            {
                                ShowDeviceStateImage = true;
                            }
                        }
                        break;
                    case "idOK":
                    case "idNo":
                    case "idYes":
                        //Acknowledge
                        if (viewRec != null && entry != null)
                        {
                            // idNo maps to No, idYes to Yes and idOK to Ok.
                            UserAction userAction = (id == "idNo") ? UserAction.No : (id == "idYes") ? UserAction.Yes : UserAction.Ok;
                            Logger?.LogInfo(LogLevel.Debug, "Acknowledge: userAction=" + userAction.ToString());
                            bool bResult = await AcknowledgeAlert(userAction, entry);
                            Logger?.LogInfo(LogLevel.Debug, "AcknowledgeAlert: result=" + bResult.ToString());
                            // Flags 128 and 131072 are stored only after the device accepted the
                            // acknowledgement, and a refresh that includes supplies is then
                            // requested.
                            if (bResult)
                            {
                                await UpdateEntryFlags(viewRec, entry, 128u, id, 131072u);
                                TriggerDeviceUpdate(true);
                            }
                        }
                        break;
                    case "idEstInkLevels":
                        SupplyDetailsClickHandler();
                        await UpdateEntryFlags(viewRec, entry, 0, id, 2097152u);
                        break;
                    case "idAlignCartridges":
                        AlignCartridgesClickHandler();
                        await UpdateEntryFlags(viewRec, entry, 0, id, 2097152u);
                        break;
                    case "idBuyNow":
                    case "idGetSupplies":
                    case "idShopForSupplies":
                        ShopForSuppliesClickHandler();
                        await UpdateEntryFlags(viewRec, entry, 0, id, 1048576u);
                        break;
                    case "idEWSLink":
                        // The EWS, more-info and view-information clicks store no flags and send
                        // no tracking.
                        EWSLinkClickHandler();
                        break;
                    case "idMoreInfo":
                        MoreInfoClickHandler();
                        break;
                    case "idViewInformation":
                        ViewInformationClickHandler();
                        break;
                    case "idEntry":
                        // Show the children of the record and mark it as read.
                        if (viewRec != null && entry != null)
                        {
                            // Each click toggles the expanded view, while the viewed state and
                            // flag 512 are only ever set, so a collapsed row stays marked as
                            // viewed.
                            viewRec.ExpandedView = !viewRec.ExpandedView;
                            viewRec.DisplayFlags |= (uint)ActionViewRec.UserViewUpdatesEnum.ViewedByUser;
                            await UpdateEntryFlags(viewRec, entry, 512u, id, 65536u);
                        }
                        break;
                }
            }
            Logger?.LogExit();
        }

        public async Task<string> GetVirtualAgentURL(SmartAppDeviceDataContract deviceInfo, ISystemInfo systemInfo, IAppSettings appSettings, string launchPoint = "alert", uint ioRef = 0, bool bPsdrRan = false, bool bTestMode = false, ILogHelper logHelper = null)
        {
            // These three members pass their arguments straight to OnlineHelpHelper without using
            // this instance's state.
            return await OnlineHelpHelper.GetVirtualAgentURL(deviceInfo, systemInfo, appSettings, launchPoint, ioRef, bPsdrRan, bTestMode, logHelper);
        }

        public OnlineSupportLinkType GetSupportURLType(SmartAppDeviceDataContract deviceInfo, ISystemInfo systemInfo, uint ioRef = 0, ILogHelper logHelper = null)
        {
            return OnlineHelpHelper.GetSupportURLType(deviceInfo, systemInfo, ioRef, logHelper);
        }

        public bool IsChatbotSupported(ISystemInfo systemInfo)
        {
            return OnlineHelpHelper.IsChatbotSupported(systemInfo);
        }
    }
}
