/*
 * Builds the supply detail page state for one device: the list of supply entries, which buttons
 * and promos are visible, and an error message when nothing can be shown. The expected order is
 * constructor, optionally setting CurrentDeviceVm, then InitializeSupplyDetailDataVm, which stores
 * the helpers, picks the device and resets every flag, then UpdateSupplyDetails.
 * UpdateSupplyDetails refreshes the device view model, rebuilds the list from live data, appends
 * saved supplies when the device is offline, and finally checks auto-replenishment and virtual
 * alert promotions. HasSubscriptionSupply, ShowAutoReplenishSettingsButton and the shared
 * _supplies collection carry results between these steps and decide which buttons show. Several
 * setters also report ad displays unless IsGoToMNS is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.VirtualAlerts;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication;
using IXVEVO.SuppliesSubscription.Abstractions;
using HPResourceInstance.Abstractions;
using static Pdsmq.Api;

namespace IXVEVO.ExtensionsVm.SupplyDetail
{
	public class SupplyDetailViewModel : BindableBase
	{
		private readonly IResourceInstance _resourceInstance;
		private readonly ILogHelper _logHelper;
		private readonly IDeviceManager _deviceManager;
		private readonly IDeviceStatus _status;
		private readonly IAppSettings _appSettings;
		private readonly IDeveloperSettings _developerSettings;
		private string _errorTitle;
		private string _suppliesUnavailableMessage;
		private bool _suppliesAvailable;
		private bool _showOrderSuppliesButton;
		private bool _showSupportedIcon;
		private bool _waitingForData;
		private bool _enableInstantInkPromo;
		private bool _showInstantInkPrompt;
		private string _instantInkSupplyNotification;
		private string _instantInkSupplyNotificationLink;
		private Uri _instantInkPromoIconAsset;
		private bool _showVirtualAlertsPromoButton;
		private int _virtualAlertsPromoCount;
		private string _autoReplenishSettingsUrl;
		private bool _showAutoReplenishSettingsButton;
		private bool _showAppBar;
		/// <summary>
		/// Bound collection that is cleared and refilled on each rebuild rather than replaced, so
		/// SupplyData keeps returning the same instance and bindings stay attached.
		/// </summary>
		private ObservableCollection<ISupplyDetailDataVm> _supplies = new ObservableCollection<ISupplyDetailDataVm>();
		private BindableCommand _updateSuppliesCommand;
		private SmartAppDeviceDataContract _currentDevice;
		private IDeviceVm _currentDeviceVm;
		private IConnectionHelper _connectionHelper;
		private ICommonUiHelper _commonUiHelper;
		private IVirtualAlerts _virtualAlerts;
		private IAutoReplenishmentService _autoReplenishService;
		private ISystemInfo _systemInfo;
		private bool _isOemBuild;
		/// <summary>
		/// View model whose refresh methods and results drive every update; it is set only in
		/// InitializeSupplyDetailDataVm, so that method must run before UpdateSupplyDetails or
		/// CheckArsAndVirtualAlerts.
		/// </summary>
		private IDeviceVm _deviceVm;
		private IDeviceStatus _deviceStatus;
		/// <summary>
		/// Computed once during initialization from the upper-cased current region; it gates the
		/// Instant Ink capability refresh and whether the Instant Ink promo can be enabled.
		/// </summary>
		private bool _isCurrentRegionSupported;
		/// <summary>
		/// Stays empty until the first active supply with a non-empty type sets it; initialization
		/// resets it to "" so the next device chooses its own title.
		/// </summary>
		private string _supplyTypeTitleString;

		public BindableCommand UpdateDeviceSuppliesCommand
		{
			// Created lazily on first read and reused afterwards; executing it runs
			// UpdateSupplyDetails.
			get { return _updateSuppliesCommand ?? (_updateSuppliesCommand = new BindableCommand(async () => { await UpdateSupplyDetails(); }, null)); }
		}

		/// <summary>
		/// Each of the four dependencies is required; the logger is taken from the device manager
		/// rather than passed separately.
		/// </summary>
		public SupplyDetailViewModel(IDeviceManager deviceManager,
					  IDeviceStatus status,
					  IAppSettings appSettings,
					  IDeveloperSettings developerSettings)
			: base(PageId.SupplyDetail, PageId.PrinterInfoMaster)
		{
			if(deviceManager == null) throw new ArgumentNullException(nameof(deviceManager));
			if(status == null) throw new ArgumentNullException(nameof(status));
			if(appSettings == null) throw new ArgumentNullException(nameof(appSettings));
			if(developerSettings == null) throw new ArgumentNullException(nameof(developerSettings));

			_status = status;
			_logHelper = deviceManager.Logger;
			_deviceManager = deviceManager;
			_appSettings = appSettings;
			_developerSettings = developerSettings;
			// The resource lookup may yield null; GetString then returns an empty string instead
			// of throwing.
			_resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SupplyDetail);
		}

		public ObservableCollection<ISupplyDetailDataVm> SupplyData { get { return _supplies; } }

		public bool WaitingForData
		{
			get { return _waitingForData; }
			set { SetProperty(ref _waitingForData, value); }
		}

		public bool IsLegacyUSB
		{
			// True only for a known device that reports neither a network nor a USB connection;
			// with no device it is false.
			get { return CurrentDevice != null && !CurrentDevice.IsNetworkConnected && !CurrentDevice.IsUsbConnected; }
		}

		public bool SuppliesAvailable
		{
			get { return _suppliesAvailable; }
			set { SetProperty(ref _suppliesAvailable, value); }
		}

		public string SuppliesUnavailableMessage
		{
			get { return _suppliesUnavailableMessage; }
			set { SetProperty(ref _suppliesUnavailableMessage, value); }
		}

		public string ErrorTitle
		{
			get { return _errorTitle; }
			set { SetProperty(ref _errorTitle, value); }
		}

		public SmartAppDeviceDataContract CurrentDevice => _currentDevice;

		public IDeviceVm CurrentDeviceVm
		{
			get { return _currentDeviceVm; }
			set { SetProperty(ref _currentDeviceVm, value); }
		}

		public bool IsOemBuild
		{
			get { return _isOemBuild; }
			set { SetProperty(ref _isOemBuild, value); }
		}

		public Stream ShoppingCartAsset { get; set; }

		public Uri InstantInkPromoIconAsset
		{
			get { return _instantInkPromoIconAsset; }
			set { SetProperty(ref _instantInkPromoIconAsset, value); }
		}

		public string InstantInkSupplyNotification
		{
			get { return _instantInkSupplyNotification; }
			set { SetProperty(ref _instantInkSupplyNotification, value); }
		}

		public string InstantInkSupplyNotificationLink
		{
			get { return _instantInkSupplyNotificationLink; }
			set { SetProperty(ref _instantInkSupplyNotificationLink, value); }
		}

		public bool ShowOrderSuppliesButton
		{
			get { return _showOrderSuppliesButton; }
			set { SetProperty(ref _showOrderSuppliesButton, value); }
		}

		public bool ShowAppBar
		{
			get { return _showAppBar; }
			set { SetProperty(ref _showAppBar, value); }
		}

		public bool ShowSupportedIcon
		{
			get { return _showSupportedIcon; }
			set { SetProperty(ref _showSupportedIcon, value); }
		}

		public string SupplyTypeTitleString
		{
			get { return _supplyTypeTitleString; }
			set { SetProperty(ref _supplyTypeTitleString, value); }
		}

		/// <summary>
		/// Recomputed on every rebuild: true when any active supply is a subscription supply, which
		/// hides the order button and skips the auto-replenish URL check.
		/// </summary>
		public bool HasSubscriptionSupply { get; private set; }

		public bool EnableInstantInkPromo
		{
			get { return _enableInstantInkPromo; }
			set
			{
				// Tracking fires only on a false-to-true change and only when IsGoToMNS is false.
				// The field is assigned directly and PropertyChanged is raised even when the value
				// does not change.
				if (!IsGoToMNS)
				{
					if (value == true && !Equals(_enableInstantInkPromo, value))
					{
						// Started in the background and not awaited, so the setter returns at
						// once.
						Task.Run(() =>
						{
							TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(
									AdType.InstantInk,
									"InstantInk",
									"generic",
									"unknown",
									TrackerSingleton.Instance.AppFlow,
									pageImpressionName: "SupplyDetailPage",
									metricName: "InstantInkLearnMore");
						}).ConfigureAwait(false);
					}
				}
				_enableInstantInkPromo = value;
				OnPropertyChanged("EnableInstantInkPromo");
			}
		}

		public bool ShowInstantInkPrompt
		{
			get { return _showInstantInkPrompt; }
			set { SetProperty(ref _showInstantInkPrompt, value); }
		}

		public bool ShowVirtualAlertsPromoButton
		{
			get { return _showVirtualAlertsPromoButton; }
			set 
			{				
				// The old value is compared before SetProperty stores the new one, so only the
				// transition from false to true reports a display.
				if (!IsGoToMNS)
				{
					if (value && !Equals(_showVirtualAlertsPromoButton, value))
					{
						Task.Run(() =>
						{
							TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(
								AdType.VirtualAlert,
								"VirtualAlert",
								"generic",
								"unknown",
								TrackerSingleton.Instance.AppFlow,
								pageImpressionName: "SupplyDetailPage",
								metricName: "VirtualAlertButton");
						}).ConfigureAwait(false);
					}
				}
				SetProperty(ref _showVirtualAlertsPromoButton, value);
			}
		}

		public int VirtualAlertsPromoCount
		{
			get { return _virtualAlertsPromoCount; }
			set { SetProperty(ref _virtualAlertsPromoCount, value); }
		}

		public string AutoReplenishSettingsUrl
		{
			get { return _autoReplenishSettingsUrl; }
			set { SetProperty(ref _autoReplenishSettingsUrl, value); }
		}

		public bool ShowAutoReplenishSettingsButton
		{
			get { return _showAutoReplenishSettingsButton; }
			set { SetProperty(ref _showAutoReplenishSettingsButton, value); }
		}

		/// <summary>
		/// Passed to the app settings store when reading the virtual alerts opt-in value.
		/// </summary>
		public string AppSettingsXml { get; set; }
		/// <summary>
		/// When true, none of the ad-display tracking calls on this page are made.
		/// </summary>
		public bool IsGoToMNS { get; set; }

		/// <summary>
		/// Validates all six helpers, picks the device from CurrentDeviceVm if set, otherwise from
		/// the manager's selected item, which stays null if it is not a SmartAppDeviceDataContract.
		/// It then resets the list and every visibility flag. It runs the update itself only in the
		/// fallback branch below.
		/// </summary>
		public async Task InitializeSupplyDetailDataVm(IConnectionHelper connectionHelper,
																		ICommonUiHelper commonUiHelper,
																		IDeviceStatus deviceStatus,
																		IVirtualAlerts virtualAlerts,
																		IAutoReplenishmentService autoReplenishService,
																		ISystemInfo systemInfo)
		{
			if(connectionHelper == null) throw new ArgumentNullException(nameof(connectionHelper));
			if(commonUiHelper == null) throw new ArgumentNullException(nameof(commonUiHelper));
			if(deviceStatus == null) throw new ArgumentNullException(nameof(deviceStatus));
			if(virtualAlerts == null) throw new ArgumentNullException(nameof(virtualAlerts));
			if(autoReplenishService == null) throw new ArgumentNullException(nameof(autoReplenishService));
			if(systemInfo == null) throw new ArgumentNullException(nameof(systemInfo));

			_connectionHelper = connectionHelper;
			_commonUiHelper = commonUiHelper;

			_virtualAlerts = virtualAlerts;
			_autoReplenishService = autoReplenishService;
			_systemInfo = systemInfo;

			ShoppingCartAsset = _commonUiHelper.GetGraphicAsset(Asset.ShoppingCart);

			if (CurrentDeviceVm != null)
			{
				_currentDevice = CurrentDeviceVm.DeviceModel;
				_deviceVm = CurrentDeviceVm;
			}
			else
			{
				_currentDevice = _deviceManager.SelectedItem as SmartAppDeviceDataContract;
			}
			
			_deviceStatus = deviceStatus;
			_supplies.Clear();
			// Resetting to false sends no tracking and means a later switch back to true reports
			// the promo again.
			EnableInstantInkPromo = false;
			ShowVirtualAlertsPromoButton = false;
			VirtualAlertsPromoCount = 0;
			ShowAutoReplenishSettingsButton = false;
			ShowOrderSuppliesButton = false;
			// Only a default: the supply rebuild sets it to match the order button, and the
			// auto-replenish and promotion checks can set it back to true.
			ShowAppBar = true; // show appbar by default
			SupplyTypeTitleString = "";

			SuppliesAvailable = false;
			_isCurrentRegionSupported = SupportedRegions.IsCurrentRegionHpcSupported(_systemInfo.GetCurrentRegion().ToUpper());

			// This should never happen but going to log it to make sure it does not happen
			if (CurrentDeviceVm == null && CurrentDevice != null)
			{
				_logHelper?.LogError("InitializeSupplyDetailDataVm is creating a DeviceVm something is wrong!");
				// The new view model is initialized before its auto-replenishment service is
				// assigned, and only then is the first update run.
				_deviceVm = new DeviceVm(CurrentDevice, _deviceManager, _deviceStatus, _connectionHelper, false, false, false, _deviceManager.Logger);
				await _deviceVm.Initialize();
				_deviceVm.AutoReplenishService = autoReplenishService;
				await UpdateSupplyDetails();
			}
		}

		/// <summary>
		/// Reads the opt-in value first because the enrollment refresh needs it. The three
		/// refreshes then run concurrently and their boolean results are ignored; if any faults,
		/// the awaited WhenAll rethrows and the rebuild and checks below are skipped.
		/// WaitingForData is cleared inside the rebuild.
		/// </summary>
		public async Task UpdateSupplyDetails()
		{
			WaitingForData = true;

			// check virtual alerts opt in from appsettings to make sure it is most recent
			bool virtualAlertsPromoOptin = await GetVirtualAlertOptInValue();

			List<Task<bool>> alltasks = new List<Task<bool>>();
			// Set before the refreshes start so UpdateDeviceSupplies sees it.
			_deviceVm.ShouldGetNewSupplies = false;
			Task<bool> suppliesTask = _deviceVm.UpdateDeviceSupplies();
			Task<bool> ArsTask = _deviceVm.UpdateDeviceArsEnrollment(virtualAlertsPromoOptin);
			Task<bool> InstantInkCapabilityTask = _deviceVm.UpdateInstantInkCapability(_isCurrentRegionSupported);

			alltasks.Add(suppliesTask);
			alltasks.Add(ArsTask);
			alltasks.Add(InstantInkCapabilityTask);

			// wait for all tasks to be done
			await Task.WhenAll(alltasks);

			UpdateSuppliesLevelsAndCartridgeInfo();

			// When offline, entries built from the model's saved supplies are appended after the
			// live rebuild.
			if (!_deviceVm.IsOnline)
				UpdateFromSavedSupplies();

			CheckArsAndVirtualAlerts(virtualAlertsPromoOptin);
		}

		/// <summary>
		/// Runs only with a selected device. A non-empty auto-replenish URL replaces the order
		/// button and Instant Ink promo with the settings button and forces the app bar on. At most
		/// one ad display is reported, with the settings button taking precedence over the order
		/// button; with neither visible none is sent. Promotions are checked only for associated
		/// devices.
		/// </summary>
		public void CheckArsAndVirtualAlerts(bool virtualAlertsPromoOptin)
		{
			if (_deviceManager.SelectedItem != null)
			{
				if (!HasSubscriptionSupply)
				{
					AutoReplenishSettingsUrl = _deviceVm.AutoReplenishSettingsButtonUrl;
					if (!string.IsNullOrEmpty(AutoReplenishSettingsUrl))
					{
						ShowAutoReplenishSettingsButton = ShowAppBar = true;
						ShowOrderSuppliesButton = false;
						EnableInstantInkPromo = false;
					}
				}
				if (!IsGoToMNS)
				{
					if (ShowAutoReplenishSettingsButton)
					{
					// Called directly and not awaited, unlike the setter tracking which runs
					// inside Task.Run.
					TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(
												AdType.VirtualAlert,
												"Supplies",
												"auto_replenishment_service",
												"unknown",
												TrackerSingleton.Instance.AppFlow,
												pageImpressionName: "SupplyDetailPage",
												metricName: "ManageSuppliesButton");
					}
					else if (ShowOrderSuppliesButton)
					{
						TrackerSingleton.Instance?.PdsmqApi.AdDisplayedAsync(
												AdType.VirtualAlert,
												"Supplies",
												"generic",
												"unknown",
												TrackerSingleton.Instance.AppFlow,
												pageImpressionName: "SupplyDetailPage",
												metricName: "OrderSuppliesButton");
					}
				}
				if ((_deviceManager.SelectedItem != null) && _deviceManager.SelectedItem.IsAssociated )
				{
					CheckForVirtualAlertsPromotions(virtualAlertsPromoOptin);
				}
			}
		}

		public string GetString(string resourceId)
		{
			return _resourceInstance != null ? _resourceInstance.GetString(resourceId) : String.Empty;
		}

		/// <summary>
		/// Returns true only when the stored value equals bool.TrueString exactly; a missing
		/// setting, "true" in lower case or any other text gives false.
		/// </summary>
		private async Task<bool> GetVirtualAlertOptInValue()
		{
			bool virtualAlertsPromoOptin = false;
			var setting = await _appSettings.GetAppSetting(AppSettingsXml, "VirtualAlertsPromoOptin");
			if (setting != null)
			{
				if (setting.SettingValue == bool.TrueString)
					virtualAlertsPromoOptin = true;
			}
			return virtualAlertsPromoOptin;
		}

		public void PromotionLinkNavigation(IHPLauncher launcher)
		{
			// Appends a fixed query string to the configured base URL and hands it to the
			// launcher.
			launcher.Launch(CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL + "?jumpid=in_r11549_win10suppliespermanentlink_040116&loi=true");
		}

		/// <summary>
		/// Clears the list in every case, then adds only supplies whose color starts with "#". For
		/// example, "#00FFFF" is kept while a null color or "cyan" is dropped. Supply type titles,
		/// subscription state, order button and app bar are derived from the kept supplies.
		/// </summary>
		void UpdateSuppliesLevelsAndCartridgeInfo()
		{
			if (_deviceManager == null || CurrentDevice == null)
			{
				_supplies.Clear();
			}
			else
			{
				_supplies.Clear();
				if (_deviceVm.SuppliesAvailable)
				{
					var supplies = _deviceVm.SuppliesData;
					HasSubscriptionSupply = false;
					var activeSupplies = supplies.Where(supply => supply.SupplyColor != null && supply.SupplyColor.StartsWith("#"));
					// The foreach casts each element to SupplyDataVm, so an element of any other
					// type throws InvalidCastException.
					foreach (SupplyDataVm supply in activeSupplies)
					{
						if (supply.IsSubscription)
							HasSubscriptionSupply = true;

						if (string.IsNullOrEmpty(_supplyTypeTitleString) && !string.IsNullOrEmpty(supply.SupplyType))
							SetSupplyTypeTitle(supply.SupplyType);

						_supplies.Add(new SupplyDetailDataVm(supply, _commonUiHelper, _resourceInstance));
					}

					if(_developerSettings.IsOfficeModeOn)
					{
						ShowOrderSuppliesButton = false;
					}
					else
					{
						// Example: with office mode off, no subscription supply and no settings
						// button, the order button shows; one subscription cartridge hides it.
						ShowOrderSuppliesButton = !HasSubscriptionSupply && !ShowAutoReplenishSettingsButton;
					}
					ShowAppBar = ShowOrderSuppliesButton;
				}

				// The promo is offered only online in a supported region: eligible and not yet
				// enrolled enables it, and office mode always disables it.
				if (_deviceVm.IsOnline && _isCurrentRegionSupported)
				{
					if(_developerSettings.IsOfficeModeOn)
					{
						EnableInstantInkPromo = false;
					}
					else
					{
						EnableInstantInkPromo = _deviceVm.IsInstantInkEligible && !_deviceVm.IsInstantInkEnrolled;
					}
				}
			}
			WaitingForData = false;

			// Example: if no supply passes the color filter the count is 0, so SuppliesAvailable
			// is false and the error texts are filled.
			SuppliesAvailable = _supplies.Count != 0;
			if (_supplies.Count == 0)
			{
				SetUpErrorDialog();
			}
		}

		void SetUpErrorDialog()
		{
			// Error texts come from the device status resource module, not this page's module.
			IResourceInstance resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.DeviceStatus);
			ErrorTitle = resources.GetString("DeviceStatus_UnableToConnect");
			SuppliesUnavailableMessage = resources.GetString("DeviceStatus_SupplyInfoNotAvailable");
		}


		/// <summary>
		/// Requires an online device, the opt-in and a virtual alerts service; otherwise it only
		/// logs why it skipped. The check runs on a background task that is not awaited, so LogExit
		/// is written before the result arrives.
		/// </summary>
		public void CheckForVirtualAlertsPromotions(bool virtualAlertsPromoOptin)
		{
			_logHelper?.LogEnter("CheckForVirtualAlertsPromotions");

			if ((CurrentDevice != null) && CurrentDevice.IsOnline)
			{
				if (virtualAlertsPromoOptin && _virtualAlerts != null)
				{
					Task.Run(async () =>
					{
						var starttime = DateTime.Now.Ticks;

						int promoCount = 0;

						int result = await _virtualAlerts.CheckForPromotions(MessageType.All, ActionType.SuppliesSelected);
						promoCount = result;

						// A count of zero leaves the promo button and count untouched; positive
						// counts are applied on the UI thread because these properties raise
						// change notifications for bindings.
						if (promoCount > 0)
						{
							AsyncUiContext.Default.ExecuteOnUiThread(() =>
							{
								try
								{
									VirtualAlertsPromoCount = promoCount;
									ShowVirtualAlertsPromoButton = ShowAppBar = true;

									_logHelper?.LogInfo($"SupplyDetailViewModel::CheckForVirtualAlertsPromotions PromoMessageCount = {promoCount}");
								}
								catch (Exception e)
								{
									_logHelper?.LogError($"SupplyDetailViewModel::CheckForVirtualAlertsPromotions background thread threw an exception: {e.Message}");
								}
							});
						}

						// The start ticks captured above are passed so the logger can report the
						// elapsed time of the background check.
						_logHelper.LogTiming("CheckForVirtualAlertsPromotions (background thread) took elapsed", starttime);
					});
				}
				else
				{
					_logHelper?.LogInfo("CheckForVirtualAlertsPromotions - User is not opted in for VA Promos, skip VA Promo check.");
				}
			}
			else
			{
				_logHelper?.LogInfo("CheckForVirtualAlertsPromotions - Device is offline or LEDM is not supported, skip VA Promo check.");
			}
			_logHelper?.LogExit("CheckForVirtualAlertsPromotions");
		}

		/// <summary>
		/// Fallback for offline devices using the device model's saved supplies with the same color
		/// filter; a null or empty saved list leaves everything unchanged. Saved entries are
		/// wrapped in SupplyDataVm before being added.
		/// </summary>
		void UpdateFromSavedSupplies()
		{
			if (!_deviceVm.IsOnline)
			{
				if (_deviceVm.DeviceModel.Supplies != null && _deviceVm.DeviceModel.Supplies.Count > 0)
				{
					var supplies = _deviceVm.DeviceModel.Supplies;
					HasSubscriptionSupply = false;
					var temptri = false;
					var activeSupplies = supplies.Where(supply => supply.SupplyColor != null && supply.SupplyColor.StartsWith("#"));
					foreach (SupplyData supply in activeSupplies)
					{
						if (supply.IsSubscription)
							HasSubscriptionSupply = true;

						if (string.IsNullOrEmpty(_supplyTypeTitleString) && !string.IsNullOrEmpty(supply.SupplyType))
							SetSupplyTypeTitle(supply.SupplyType);
						if (supply.IsTriColor)
							temptri = true;
						_supplies.Add(new SupplyDetailDataVm(new SupplyDataVm(supply), _commonUiHelper, _resourceInstance));
					}

					// If any saved supply is tri-color, every entry then in the list is marked as
					// part of a tri-color set, including entries added earlier.
					if (temptri)
						foreach (var supplyView in _supplies)
							supplyView.IsPartOfTriColorSet = true;

					ShowOrderSuppliesButton = !HasSubscriptionSupply && !ShowAutoReplenishSettingsButton;
					ShowAppBar = ShowOrderSuppliesButton;

					// Same promo rule as the live path, but only the region is checked here since
					// the device is already known to be offline.
					if (_isCurrentRegionSupported)
					{
						if(_developerSettings.IsOfficeModeOn)
						{
							EnableInstantInkPromo = false;
						}
						else
						{
							EnableInstantInkPromo = _deviceVm.IsInstantInkEligible && !_deviceVm.IsInstantInkEnrolled;
						}
					}
				}
			}
		}
		/// <summary>
		/// Fills the Instant Ink icon and notification texts only when the selected device's
		/// capability is CONFIGURE or MAYBE and neither a subscription supply nor the settings
		/// button is present. In every other case, including a missing resource module, the earlier
		/// values stay.
		/// </summary>
		public void CheckInitializeInstantInkPromoLink()
		{
			if(_deviceManager.SelectedItem != null)
			{
				if(_deviceManager.SelectedItem.IsInstantInkCapable == InstantInkCapability.CONFIGURE || _deviceManager.SelectedItem.IsInstantInkCapable == InstantInkCapability.MAYBE)
				{
					if (!HasSubscriptionSupply && !ShowAutoReplenishSettingsButton)
					{
						IResourceInstance instInkCommonResources = ResourceModule.GetRegisteredInstance(ResourceModuleId.HpConnected);
						if (instInkCommonResources != null)
						{
							InstantInkPromoIconAsset = instInkCommonResources.GetImageUri("HpInstantInk.png");
							InstantInkSupplyNotification = instInkCommonResources.GetString("InstantInkSupplyNotification/Text");
							InstantInkSupplyNotificationLink = instInkCommonResources.GetString("InstantInkSupplyNotificationLink/Text");
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches are exact and case-sensitive: the four toner spellings give the toner title,
		/// "inkTank" gives the tank title, and anything else, such as "ink", gives the cartridge
		/// title. Callers invoke it only while the title is empty, so the first active supply with
		/// a type decides.
		/// </summary>
		void SetSupplyTypeTitle(string supplyType)
		{
			if(supplyType == "toner" || supplyType == "tonerCartridge" || supplyType == "toner-cartridge" || supplyType == "rechargeableToner"){
				SupplyTypeTitleString = _resourceInstance.GetString("SupplyDetailTitle_Toners");
			}else if(supplyType == "inkTank"){
				SupplyTypeTitleString = _resourceInstance.GetString("SupplyDetailTitle_Tanks");
			}else{
				SupplyTypeTitleString = _resourceInstance.GetString("SupplyDetailTitle_Cartridges");
			}


		}
	}
}
