/*
 * Builds and refreshes a list of printer information rows for the selected device, and stages
 * changes to its country, language and auto-off settings. CollectDeviceInfoAsync holds a one-slot
 * semaphore while it resolves the current device, clears the rows, initializes the settings view
 * model and calls UpdateDeviceInfo. UpdateDeviceInfo adds a status row whose ItemAction refreshes
 * status and then adds or updates every other row through UpdateItem. ListItemCommand runs a row's
 * action on the UI thread and swaps in a copy of the row when its value changed. The dropdown
 * handlers record a pending index and show a save popup; SaveComboBoxChange applies one pending
 * change, and HandleCloseButtonClick discards them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.IO;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.CoreVm.Converters;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.PrinterInformation;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.PrinterInformation
{
	public class PrinterInformationViewModel : BindableBase
	{
		/// <summary>
		/// SetSeparatorVisibility hides the separator on each row whose index is a multiple of this
		/// value, so indexes 0, 4 and 8 get none.
		/// </summary>
		private const int NUM_ITEMS_PER_COLUMN = 4;
		/// <summary>
		/// Rows bound to the view; CollectDeviceInfoAsync clears and rebuilds it, and
		/// ListItemCommand replaces single entries.
		/// </summary>
		readonly ObservableCollection<InformationItem> _collection = new ObservableCollection<InformationItem>();
		/// <summary>
		/// One slot, so a second CollectDeviceInfoAsync waits until the first has finished clearing
		/// and refilling the rows.
		/// </summary>
		readonly SemaphoreSlim _collectionLock = new SemaphoreSlim(1);

		readonly IDeviceManager _deviceManager;
		readonly IResourceInstance _resourceInstance;
		readonly ILogHelper _logger;
		readonly SystemSettingsViewModel _settingsVm;

        IDeviceStatus _deviceStatus;
        readonly IConnectionHelper _connectionHelper;
        readonly IDeveloperSettings _developerSettings;

        bool _waitingForData = false;
		bool _waitingForDataProgress = false;
		bool _waitingForSaveProgress = false;
		bool _saveSucceeded = false;
		bool _showSavePopup = false;
		bool _isOemBuild = false;
		bool _hideRegisterPrint = false;
		string _modelName;
		string _ipAddress;
		string _hostName;
		string _serialNumber;
		string _firmwareVersion;
		string _serviceID;
		string _macAddress;
		string _displayName;
		string _statusString;
		string _tpNumber;
		/// <summary>
		/// Pending dropdown choices; -1 means nothing is pending, and SaveComboBoxChange acts only
		/// on values above -1.
		/// </summary>
		int _selectedLangIndex = -1;
		int _selectedCountryIndex = -1;
		int _selectedAutoIndex = -1;

		/// <summary>
		/// Throws ArgumentNullException for a null deviceManager or logger; the other dependencies
		/// are stored as given. It creates its own SystemSettingsViewModel over the same device
		/// manager and logger, and a StatusHelper that callers may replace.
		/// </summary>
		public PrinterInformationViewModel(IDeviceManager deviceManager, IDeviceStatus deviceStatus,
            IConnectionHelper connectionHelper, IDeveloperSettings developerSettings, ILogHelper logger = null)
			: base(PageId.PrinterInformation, PageId.PrinterInfoMaster)
		{
			if (deviceManager == null)
			{

				throw new ArgumentNullException("deviceManager");
			}
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
			_logger = logger;

			_deviceManager = deviceManager;
			_settingsVm = new SystemSettingsViewModel(deviceManager, null, logger);

            _deviceStatus = deviceStatus;
            _connectionHelper = connectionHelper;
            _developerSettings = developerSettings;

            // May be null; GetString then returns the key itself as the text.
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.PrinterInformation);
			StatusHelper = new StatusHelper(null);
		}

		public ObservableCollection<InformationItem> ItemCollection { get { return _collection; } }

		public IStatusHelper StatusHelper { get; set; }

		public bool WaitingForData
		{
			get { return _waitingForData; }
			set { SetProperty(ref _waitingForData, value); }
		}

		public bool WaitingForDataProgress
		{
			get { return _waitingForDataProgress; }
			set { SetProperty(ref _waitingForDataProgress, value); }
		}

		public bool WaitingForSaveProgress
		{
			get { return _waitingForSaveProgress; }
			set { SetProperty(ref _waitingForSaveProgress, value); }
		}

		public bool SaveSucceeded
		{
			get { return _saveSucceeded; }
			set { SetProperty(ref _saveSucceeded, value); }
		}

		public SmartAppDeviceDataContract CurrentDevice { get; set; }
		public IDeviceVm CurrentDeviceVm { get; set; }

		public string DisplayName
		{
			get { return _displayName; }
			set { SetProperty(ref _displayName, value); }
		}
		public string ModelName
		{
			get { return _modelName; }
			set { SetProperty(ref _modelName, value); }
		}

		public string StatusString
		{
			get { return _statusString; }
			set { SetProperty(ref _statusString, value); }
		}
		public string IpAddress
		{
			get { return _ipAddress; }
			set { SetProperty(ref _ipAddress, value); }
		}

		public string HostName
		{
			get { return _hostName; }
			set { SetProperty(ref _hostName, value); }
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { SetProperty(ref _serialNumber, value); }
		}

		public string FirmwareVersion
		{
			get { return _firmwareVersion; }
			set { SetProperty(ref _firmwareVersion, value); }
		}

		public string MacAddress
		{
			get { return _macAddress; }
			set { SetProperty(ref _macAddress, value); }
		}

		public string ServiceID
		{
			get { return _serviceID; }
			set { SetProperty(ref _serviceID, value); }
		}

		public string TPNumber
		{
			get { return _tpNumber; }
			set { SetProperty(ref _tpNumber, value); }
		}

		BindableCommand<object> _listItemCommand;
		public BindableCommand<object> ListItemCommand
		{
			get
			{
				if (_listItemCommand == null)
				{
					// Built once on first read. Ignores anything that is not an InformationItem
					// and any row without an action.
					_listItemCommand = new BindableCommand<object>(async item =>
					{
						var info = item as InformationItem;
						if (info?.ItemAction is null) { return; }
						await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
						  {
							  // Strings compare by value below, so a row is replaced only when its
							  // text actually changed.
							  var oldValue = info.InfoValue;

							  try
							  {
								  await info.ItemAction(info);

							  }
							  catch (Exception ex)
							  {
								  _logger?.LogException("caught ItemAction is null", ex);
								  // A failing action leaves the row in place and unreplaced.
								  return;
							  }
							  try
							  {
								  if (oldValue != info.InfoValue)
								  {
									  // A new instance at the same index makes the collection
									  // raise remove and insert notifications, so the view redraws
									  // that row.
									  var newItem = new InformationItem { Id = info.Id, Label = info.Label, InfoValue = info.InfoValue, ItemAction = info.ItemAction };
									  // If the row was removed by a refresh in the meantime,
									  // IndexOf gives -1 and RemoveAt throws; the catch below logs
									  // it.
									  var index = _collection.IndexOf(info);
									  _collection.RemoveAt(index);
									  _collection.Insert(index, newItem);
								  }
							  }
							  catch (Exception ex)
							  {
								  _logger?.LogException("caught exception during insert/remove", ex);
							  }

						  });
					});
				}
				return _listItemCommand;
			}
		}
		public bool ShowSavePopup
		{
			get { return _showSavePopup; }
			set { SetProperty(ref _showSavePopup, value); }
		}

		public bool IsOemBuild
		{
			get { return _isOemBuild; }
			set { SetProperty(ref _isOemBuild, value); }
		}

		public bool HideRegisterPrint
		{
			get { return _hideRegisterPrint; }
			set { SetProperty(ref _hideRegisterPrint, value); }
		}
		public SystemSettingsViewModel SettingsVm
		{
			get { return _settingsVm; }
		}

		/// <summary>
		/// Only a real choice, not the default or the placeholder entry, becomes pending; otherwise
		/// the earlier pending index is kept.
		/// </summary>
		public void HandleCountryChanged(int idx)
		{
			if (_settingsVm.SelectedCountryAndRegion != _settingsVm.DefaultCountryAndRegion &&
				_settingsVm.SelectedCountryAndRegion != _settingsVm.SelectCountryEntry)
			{
				_selectedCountryIndex = idx;
			}
		}

		public void Handle_CountryRegion_DropDownClosed()
		{
			if (_settingsVm.SelectedCountryAndRegion != _settingsVm.DefaultCountryAndRegion &&
				_settingsVm.SelectedCountryAndRegion != _settingsVm.SelectCountryEntry)
			{
				ShowSavePopup = true;
				// The country dropdown stays disabled while the popup is open;
				// HandleCloseButtonClick enables it again.
				SettingsVm.SetCountryEnabled = false;
			}
		}

		public void HandleLanguageChanged(int idx)
		{
			if (_settingsVm.SelectedLang != _settingsVm.DefaultLang &&
				_settingsVm.SelectedLang != _settingsVm.SelectLangEntry)
			{
				_selectedLangIndex = idx;
			}
		}

		public void Handle_Lang_DropDownClosed()
		{
			if (_settingsVm.SelectedLang != _settingsVm.DefaultLang &&
				_settingsVm.SelectedLang != _settingsVm.SelectLangEntry)
			{
				ShowSavePopup = true;
				SettingsVm.SetLanguageEnabled = false;
			}
		}

		public void HandleAutoOffChanged(int idx)
		{
			// The auto-off list has no placeholder entry, so only the default is excluded, and the
			// dropdown is not disabled on close.
			if (_settingsVm.SelectedAutoInterval != _settingsVm.DefaultAutoInterval)
			{
				_selectedAutoIndex = idx;
			}
		}

		public void Handle_AutoInterval_DropDownClosed()
		{
			if (_settingsVm.SelectedAutoInterval != _settingsVm.DefaultAutoInterval)
			{
				ShowSavePopup = true;
			}
		}

		/// <summary>
		/// Applies at most one pending change per call, in the order country, language, auto-off.
		/// With country 3 and language 1 both pending, only the country is saved and the language
		/// index stays 1 for the next call. With nothing pending, SaveSucceeded stays false and the
		/// popup is left as it is.
		/// </summary>
		public async Task SaveComboBoxChange()
		{
			WaitingForSaveProgress = true;
			WaitingForData = true;
			SaveSucceeded = false;

			if (_selectedCountryIndex > -1)
			{
				ShowSavePopup = false;
				SaveSucceeded = await _settingsVm.SetDeviceCountryAndRegion(_selectedCountryIndex);
				_selectedCountryIndex = -1;
			}
			else if (_selectedLangIndex > -1)
			{
				ShowSavePopup = false;
				SaveSucceeded = await _settingsVm.SetDeviceLang(_selectedLangIndex);
				_selectedLangIndex = -1;
			}
			else if (_selectedAutoIndex > -1)
			{
				ShowSavePopup = false;
				SaveSucceeded = await _settingsVm.SetAutoInterval(_selectedAutoIndex);
				_selectedAutoIndex = -1;
			}
			WaitingForSaveProgress = false;
			WaitingForData = false;
		}

		/// <summary>
		/// Does nothing but log unless CurrentDevice is set.
		/// </summary>
		async Task UpdateDeviceInfo()
		{
			_logger.LogEnter();

			if (CurrentDevice != null)
			{
				if (CurrentDeviceVm == null)
				{
					_logger?.LogError("UpdateDeviceInfo is creating a DeviceVm something is wrong!");
                    // Falls back to building and initializing a DeviceVm when none was supplied,
                    // because the rows below read status and online state from it.
                    var deviceVm = new DeviceVm(CurrentDevice, _deviceManager, _deviceStatus, _connectionHelper,false, false, false, _logger);
					await deviceVm.Initialize();
					CurrentDeviceVm = deviceVm;
				}
				// The contract's own name wins; the view model's name is used only when the
				// contract has none.
				DisplayName = CurrentDevice.DisplayName ?? CurrentDeviceVm.DisplayName;
				UpdateItem(nameof(DisplayName), DisplayName, GetString("PrinterInfo_DisplayName"));

				var statusItem = new InformationItem
				{
					Label = GetString("PrinterInfo_Status"),
					InfoValue = (CurrentDeviceVm.PrinterStatus) != null ? StatusHelper.GetString(CurrentDeviceVm.PrinterStatus.SupportedCurrentStatus, CurrentDeviceVm.PrinterStatus.IoRef, CurrentDeviceVm.PrinterStatus.AlertDetails, CurrentDevice.SupplyType) : StatusString,
					Id = nameof(CurrentDevice.Status)
				};
				// The status row goes in right after the display name. SetSeparatorVisibility
				// below is passed the count after this add, so with two rows it gets 2, and 2 % 4
				// makes the separator visible.
				_collection.Add(statusItem);

				statusItem.ItemAction = async item =>
				{
					// Clearing ItemAction while the refresh runs makes ListItemCommand skip repeat
					// taps; the action is put back at the end.
					var savedAction = item.ItemAction;
					item.ItemAction = null;
					await (CurrentDeviceVm).UpdateDeviceStatus(false);
					if (CurrentDeviceVm.PrinterStatus != null)
					{
						StatusString = StatusHelper.GetString(CurrentDeviceVm.PrinterStatus.SupportedCurrentStatus, CurrentDeviceVm.PrinterStatus.IoRef, CurrentDeviceVm.PrinterStatus.AlertDetails, CurrentDevice.SupplyType);
						item.InfoValue = StatusString;
					}

					// An empty status text is replaced by the error status string.
					if (string.IsNullOrEmpty(statusItem.InfoValue))
					{
						statusItem.InfoValue = StatusHelper.GetString(StatusType.Error, null, null, null);

					}
					if (MasterPageVm != null)
					{
						await MasterPageVm.InitMasterDetail(null);
					}

                    // A null model name is shown as an empty string.
                    ModelName = CurrentDevice.ModelName ?? "";
					UpdateItem(nameof(CurrentDevice.ModelName), ModelName, GetString("PrinterInfo_ModelName"));

                    // The printer email comes from the first source that applies: the remote
                    // printer's claimed info, the cloud printer list for this platform, or a claim
                    // lookup by Uuid.
                    if (CurrentDeviceVm.RemotePrinter != null)
                    {
                        var printerEmail = CurrentDeviceVm.RemotePrinter.claimedPrinterInfo?.email_address;
                        if (printerEmail != string.Empty)
                            UpdateItem("claimedPrinterEmail", printerEmail, GetString("PrinterInfo_PrinterEmail"));
                    }
                    else if (CurrentDevice.PlatformId == PlatformIdentifierEnum.Vpm && CurrentDevice.PlatformIdSpecified && _deviceManager.ConnectedService != null)
                    {
                        var serialNumber = "";
                        var emailAddress = "";
                        var EMAIL_TAG = "EmailAddress";
                        var SERIALNUM_TAG = "PrinterSerialNumber";
                        try
                        {
                            //Get all cloud printers associated with the account
                            var cloudPrinters = await _deviceManager.ConnectedService.GetCloudPrinters(LogonServiceActive.Instance);
                            if (!string.IsNullOrEmpty(cloudPrinters))
                            {
                                //Loop through all the cloud printers in the account until the matching serial number is found.
                                using (XmlReader reader = XmlReader.Create(new StringReader(cloudPrinters)))
                                {
                                    // Reads EmailAddress and PrinterSerialNumber pairs in document
                                    // order until the serial matches this device. If the reader
                                    // runs out of elements, it throws, the catch logs it, and no
                                    // email row is added.
                                    while (!serialNumber.Equals(CurrentDevice.SerialNumber))
                                    {
                                        reader.ReadToFollowing(EMAIL_TAG);
                                        reader.ReadStartElement(EMAIL_TAG);
                                        emailAddress = reader.ReadContentAsString();
                                        reader.ReadEndElement();
                                        reader.ReadToFollowing(SERIALNUM_TAG);
                                        reader.ReadStartElement(SERIALNUM_TAG);
                                        serialNumber = reader.ReadContentAsString();
                                        reader.ReadEndElement();
                                    }
                                }
                                if (!string.IsNullOrEmpty(emailAddress))
                                {
                                    // The row id is the literal "emailAddress", so it is separate
                                    // from the "claimedPrinterEmail" row.
                                    UpdateItem(nameof(emailAddress), emailAddress, GetString("PrinterInfo_PrinterEmail"));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex.ToString());
                        }
                    }
                    else if (!string.IsNullOrEmpty(CurrentDevice.Uuid) && _deviceManager.ConnectedService != null)
                    {
                        IConnectedRemotePrinter claimedPrinter = null;

                        // The claimed printer is delivered through the callback; the row is added
                        // only when the call returns true and a printer was delivered.
                        if (await _deviceManager.UpdateIsClaimedPrinter(CurrentDevice, value => { claimedPrinter = value; }) && claimedPrinter != null)
                        {
                            var printerEmail = claimedPrinter.claimedPrinterInfo?.email_address;
                            if (printerEmail != string.Empty)
                                UpdateItem("claimedPrinterEmail", printerEmail, GetString("PrinterInfo_PrinterEmail"));
                        }
                    }

                    // These three rows are always set, whether the device is online or not, by
                    // mapping each flag to one of two resource strings.
                    UpdateItem(nameof(CurrentDevice.IsAssociated), GetString(CurrentDevice.IsAssociated ? "PrinterInfo_Installed" : "PrinterInfo_NotInstalled"), GetString("PrinterInfo_InstalledStatus"));
					UpdateItem(nameof(CurrentDevice.IsNetworkConnected), GetString(CurrentDevice.IsNetworkConnected ? "PrinterInfo_Network" : "PrinterInfo_USB"), GetString("PrinterInfo_ConnectionType"));
					UpdateItem(nameof(CurrentDevice.IsOnline), GetString(CurrentDevice.IsOnline ? "PrinterInfo_Active" : "PrinterInfo_Inactive"), GetString("PrinterInfo_ConnectionStatus"));

					// don't query the printer unless online
					if (CurrentDeviceVm.IsOnline)
					{
						// The fields read below are taken from CurrentDevice after these calls
						// return; the callbacks themselves do nothing.
						await _deviceManager.DeviceOperationService.GetProductInfo(CurrentDevice, info =>
						{
						});
						await _deviceManager.DeviceOperationService.GetMacAddress(CurrentDevice);
						await _deviceManager.DeviceOperationService.GetHostName(CurrentDevice, value =>
						{
						});
						await _deviceManager.DeviceOperationService.GetProductUsagePrinterSubunitTotalImpressionsCounter(CurrentDevice, value =>
						{

						});
						// Feature support is checked here, after _settingsVm was initialized in
						// CollectDeviceInfoAsync.
						await _settingsVm.CheckDeviceFeaturesSupport();
						// Remote printers get no IP address row.
						if (!string.IsNullOrEmpty(CurrentDevice.IpAddress) && CurrentDevice.IsRemotePrinter == false)
						{
							IpAddress = CurrentDevice.IpAddress;
							UpdateItem(nameof(IpAddress), IpAddress, GetString("PrinterInfo_IPAddress"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.HostName))
						{
							HostName = CurrentDevice.HostName;
							UpdateItem(nameof(HostName), HostName, GetString("PrinterInfo_Hostname"));
						}
						// Only a 12-character MAC is formatted, the length FormatMacAddress
						// expects for five hyphens.
						if (!string.IsNullOrEmpty(CurrentDevice.MacAddress) && CurrentDevice.MacAddress.Length == 12)
						{
							MacAddress = FormatMacAddress(CurrentDevice.MacAddress);
							UpdateItem(nameof(MacAddress), MacAddress, GetString("PrinterInfo_MacAddress"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.ProductNumber))
						{
							UpdateItem(nameof(CurrentDevice.ProductNumber), CurrentDevice.ProductNumber, GetString("PrinterInfo_ProductNumber"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.SerialNumber))
						{
							SerialNumber = CurrentDevice.SerialNumber;
							UpdateItem(nameof(SerialNumber), SerialNumber, GetString("PrinterInfo_SerialNumber"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.ServiceId))
						{
							ServiceID = CurrentDevice.ServiceId;
							UpdateItem(nameof(CurrentDevice.ServiceId), ServiceID, GetString("PrinterInfo_ServiceID"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.TPNumber))
						{
							TPNumber = CurrentDevice.TPNumber;
							UpdateItem(nameof(TPNumber), TPNumber, GetString("PrinterInfo_TPNumber"));
						}
						if (!string.IsNullOrEmpty(CurrentDevice.FirmwareVersion))
						{
							FirmwareVersion = CurrentDevice.FirmwareVersion;
							UpdateItem(nameof(FirmwareVersion), FirmwareVersion, GetString("PrinterInfo_FirmwareNumber"));
						}
					}
					else
					{
                        // An offline printer hides every settings section.
                        _settingsVm.ShowSetCountry = _settingsVm.ShowAutoOff = _settingsVm.ShowSetLanguage = _settingsVm.ShowPreference = false;
					}

					item.ItemAction = savedAction;
				};
				SetSeparatorVisibility(_collection.Count, statusItem);
				// fetch this first to update model name
				await statusItem.ItemAction(statusItem);


            }

            _logger.LogExit();
		}

		/// <summary>
		/// Adds or updates a row by Id. An existing row gets only its new value, keeping its label
		/// and separator. A new row takes its separator from the current count, which is its index
		/// after the add; with 4 rows present, it lands at index 4 and shows no separator.
		/// </summary>
		void UpdateItem(string id, string val, string label)
		{
			var found = _collection.FirstOrDefault(it => it.Id.Equals(id));
			if (found != null)
			{
				found.InfoValue = val;
			}
			else
			{
				var info = new InformationItem
				{
					Label = label,
					InfoValue = val,
					Id = id
				};
				SetSeparatorVisibility(_collection.Count, info);
				_collection.Add(info);
			}
		}

		/// <summary>
		/// Calls are serialized by _collectionLock. The finally block always resets both waiting
		/// flags and releases the lock, even when the refresh throws. The settings view model is
		/// initialized before UpdateDeviceInfo because the refresh reads and sets its feature
		/// flags.
		/// </summary>
		public async Task CollectDeviceInfoAsync()
		{
			try
			{
				WaitingForData = true;
				WaitingForDataProgress = true;
				_logger.LogInfo(LogLevel.Debug, "before getting lock");
				await _collectionLock.WaitAsync();
				_logger.LogInfo(LogLevel.Debug, "got the lock");
				// Any stored authentication session is dropped before each refresh.
				DeviceAuthentication?.ClearAuthenticationSession();
				Initialize();
				if (CurrentDevice != null)
				{
					if (_collection.Count > 0)
					{
						_collection.Clear();

					}
					_settingsVm.Initialize(CurrentDevice);
					await UpdateDeviceInfo();
				}
			}
			finally
			{
				WaitingForData = false;
				WaitingForDataProgress = false;
				_logger.LogInfo(LogLevel.Debug, "releasing lock");
				_collectionLock.Release();
			}

		}

		/// <summary>
		/// Returns the key itself when no resource instance is registered or the string is missing,
		/// so "PrinterInfo_Status" would show as that text.
		/// </summary>
		public string GetString(string id)
		{
			return _resourceInstance?.GetString(id) ?? id;
		}

		public void CloseErrorDialogHandler()
		{
			_settingsVm.ShowErrorDialog = false;
		}

		public void HandleCloseButtonClick()
		{
			ShowSavePopup = false;
			_settingsVm.SetCountryEnabled = true;
			_settingsVm.SetLanguageEnabled = true;
			// Closing the popup reverts every selection to its default and re-enables both
			// dropdowns, and clears the pending indexes.
			_selectedCountryIndex = -1;
			_selectedLangIndex = -1;
			_selectedAutoIndex = -1;
			_settingsVm.SelectedLang = _settingsVm.DefaultLang;
			_settingsVm.SelectedCountryAndRegion = _settingsVm.DefaultCountryAndRegion;
			_settingsVm.SelectedAutoInterval = _settingsVm.DefaultAutoInterval;
		}

		/// <summary>
		/// A supplied CurrentDeviceVm decides the device. Otherwise the device manager's selection
		/// is used; a selection of another type gives null, and no selection leaves CurrentDevice
		/// unchanged. HideRegisterPrint is only ever set to true here.
		/// </summary>
		void Initialize()
		{
			if (CurrentDeviceVm == null)
			{
				if (_deviceManager.SelectedItem != null)
				{
					CurrentDevice = _deviceManager.SelectedItem as SmartAppDeviceDataContract;
				}
			}
			else
			{
				CurrentDevice = CurrentDeviceVm.DeviceModel;
			}
			if ((_developerSettings?.IsOfficeModeOn ?? false) || IsOemBuild)
            {
				HideRegisterPrint = true;
            }
		}

		void SetSeparatorVisibility(int index, InformationItem item)
		{
			// A null item is ignored.
			if (item == null)
			{
				return;
			}
			item.SeparatorVisibility = ((index % NUM_ITEMS_PER_COLUMN) != 0);
		}

        /// <summary>
        /// Inserts a hyphen every two characters, working from the right, five times.
        /// "001122AABBCC" becomes "001122AABB-CC" at index 10, then "001122AA-BB-CC", and after
        /// indexes 6, 4 and 2 ends as "00-11-22-AA-BB-CC". Input shorter than 10 characters drives
        /// the index below zero, and string.Insert throws.
        /// </summary>
        public static string FormatMacAddress(string macAddress)
        {
            var withHyphens = macAddress;
            var index = withHyphens.Length - 2;
            for (var i = 0; i < 5; i++)
            {
                withHyphens = withHyphens.Insert(index, "-");
                index -= 2;
            }
            return withHyphens;
        }
    }
}
