/*
 * Backs a setup page that lists printers found by beacon search and records the user's choice in
 * the shared setup helper. FirstTimeInit must run before any other method, because every later
 * method uses the helper it stores. Initialize only copies the helper's existing WifiNetworksList
 * into Devices. RefreshButtonHandler finds the connected SSID again, searches for beaconing
 * printers over Wi-Fi and then BLE, updates the stored connected-network info, and rebuilds
 * Devices. The selection handlers write their results into the helper and then call GoToPage, so
 * the next page reads its state from there.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
	public class OobeSelectBeaconingPrinterViewModel : CancelPageViewModel
	{
		readonly IDeviceManager _deviceManager;
		IResourceInstance _resourceInstance;
		/// <summary>
		/// Backs WaitingForData, which is true only while Devices is being rebuilt.
		/// </summary>
		bool _waitingForData;
		IOobeSetupHelper _oobeSetupHelper;
		ILogHelper _logger;
		readonly IDeveloperSettings _devSettings;
		/// <summary>
		/// Stored so that each GoToPage call passes the same arguments on to the next page.
		/// </summary>
		OobeExtCommandEventArgs _oobeArgs;
		/// <summary>
		/// The bound list; it is cleared and refilled in place rather than replaced.
		/// </summary>
		ObservableCollection<OobeDeviceVm> _devices = new ObservableCollection<OobeDeviceVm>();

		/// <summary>
		/// Only the dependencies are checked here; _oobeSetupHelper stays null until FirstTimeInit
		/// runs.
		/// </summary>
		public OobeSelectBeaconingPrinterViewModel(IDeviceManager deviceManager, IDeveloperSettings devSettings, ILogHelper logger) : base(PageId.OobeSelectBeaconingPrinter)
		{
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}
			if (deviceManager == null)
			{
				throw new ArgumentNullException(nameof(deviceManager));
			}
			if (devSettings == null)
			{
				throw new ArgumentNullException(nameof(devSettings));
			}
			this._deviceManager = deviceManager;
			this._logger = logger;
			this._devSettings = devSettings;
		}

		public bool WaitingForData
		{
			get { return _waitingForData; }
			set { SetProperty(ref _waitingForData, value, "WaitingForData"); }
		}

		public ObservableCollection<OobeDeviceVm> Devices
		{
			get { return _devices; }
			set { SetProperty(ref _devices, value, "Devices"); }
		}

		/// <summary>
		/// Throws if the args or the helper they carry is null, so later handlers can use
		/// _oobeSetupHelper without checking it.
		/// </summary>
		public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
		{
			if (oobeArgs == null)
			{
				throw new ArgumentNullException("oobeArgs");
			}
			_oobeArgs = oobeArgs;
			_oobeSetupHelper = oobeArgs.OobeSetupHelper;
			if (_oobeSetupHelper == null)
			{
				throw new ArgumentNullException("_oobeSetupHelper");
			}

			// Passes the helper and the args to the base page as well.
			HelperObject = _oobeSetupHelper;
			ExtensionEventArgs = _oobeArgs;
			_resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);
			_oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
		}

		/// <summary>
		/// Shows the results of an earlier search without searching again; Devices ends up empty if
		/// WifiNetworksList is null.
		/// </summary>
		public void Initialize()
		{
			// The title bar keeps only the cancel action, which goes to CancelButtonHandler, and
			// hides navigation and the software back button.
			this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
			this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
			this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
			this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

			this.Devices.Clear();
			WaitingForData = true;

			if (_oobeSetupHelper.WifiNetworksList != null)
			{
				foreach (var d in _oobeSetupHelper.WifiNetworksList)
				{
					OobeDeviceVm deviceVm = new OobeDeviceVm(d);
					Devices.Add(deviceVm);
				}
			}
			_oobeSetupHelper.CurrentState = OobeProgressStates.BeacMultiple;
			WaitingForData = false;
		}

		/// <summary>
		/// Declared async void so it can be passed to the title bar as a plain action; the
		/// confirmation is shown only after UpdateAssociatedStatus finishes.
		/// </summary>
		public async void CancelButtonHandler()
		{
			await UpdateAssociatedStatus();
			ShowCancelConfirmation = true;
		}

		/// <summary>
		/// Once ExitOobeSetup is set, this only switches WaitingForData on and off again.
		/// </summary>
		public async Task RefreshButtonHandler()
		{
			WaitingForData = true;
			if (_oobeSetupHelper.ExitOobeSetup == false)
			{
				this._oobeSetupHelper.WifiNetworksList.Clear();
				this.Devices.Clear();

				// The previous SSID and encryption are saved so they can be restored if no
				// suitable connected profile is found below.
				WifiEncryptionType oldEncryptionType = _oobeSetupHelper.MappedEncryptionType;
				String oldSSID = _oobeSetupHelper.ConnectedSsid;

				// Cleared so the IsNullOrEmpty test after the loop shows whether the loop found a
				// profile.
				_oobeSetupHelper.ConnectedSsid = String.Empty;
				var connectedProfiles = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();
				if (connectedProfiles.Count > 0)
				{
					_logger.LogInfo(LogLevel.Info, $"GetConnectedProfiles : returned {connectedProfiles.Count}");
					foreach (var conn in connectedProfiles)
					{
						// The first Wi-Fi profile whose SSID is not a beacon network wins; for
						// profiles [beacon, home], home is taken and the loop stops.
						if (((conn.IsWifi) && !(HPSystemUtilities_Base.IsBeaconNetwork(conn.Ssid))))
						{
							_oobeSetupHelper.ConnectedSsid = conn.Ssid;
							_oobeSetupHelper.MappedEncryptionType = conn.EncryptionType;
							break;
						}
					}
				}
				if (String.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
				{
					_oobeSetupHelper.ConnectedSsid = oldSSID;
					_oobeSetupHelper.MappedEncryptionType = oldEncryptionType;
				}

				// The available networks are fetched now but used only after the beacon search, to
				// update ConnectedWifiNetworkInfo.
				var availableNetworks = await _oobeSetupHelper.WifiAdapter.GetAvailableNetworksAsync(_oobeSetupHelper.ConnectedSsid, true);
				// Replaces the helper's list with the beaconing printers found for the chosen
				// SSID; the BLE search below is given this same list.
				_oobeSetupHelper.WifiNetworksList = await _oobeSetupHelper.SetupUtils.FindBeaconingPrinters(_oobeSetupHelper.ConnectedSsid);
				try
				{
					// BLE search runs after the Wi-Fi beacon search. Outside
					// BLE-only mode the loop ends after one pass; in that mode it repeats until
					// FindBeaconingBlePrinters returns true.
					bool foundBeaconPrinterableToConfigure = false;
					while (!foundBeaconPrinterableToConfigure)
					{
						foundBeaconPrinterableToConfigure = await _oobeSetupHelper.SetupUtils.FindBeaconingBlePrinters(_oobeSetupHelper.WifiNetworksList) || !_devSettings.IsAwcByBleOnlyMode;
					}
				}
				catch (NotSupportedException exp)
				{
					// When BLE is unsupported, the error is logged and the Wi-Fi results are kept.
					_logger?.LogException("BLE not supported", exp);
				}

				// Only entries marked as the current network count. A different SSID replaces the
				// stored info. The same SSID with a different Is5GhzSupported marks the network
				// dual band and stops the loop. Example: with nothing stored, current entries (A,
				// 2.4 GHz) and (A, 5 GHz) store the first and then mark it dual band.
				if (availableNetworks != null && availableNetworks.Count > 0)
				{
					foreach (var network in availableNetworks)
					{
						if (network.IsCurrentWifiNetwork == true)
						{
							if (_oobeSetupHelper.ConnectedWifiNetworkInfo == null || _oobeSetupHelper.ConnectedWifiNetworkInfo.SSID != network.SSID)
							{
								_oobeSetupHelper.ConnectedWifiNetworkInfo = network;
							}
							else
							{
								if (_oobeSetupHelper.ConnectedWifiNetworkInfo.Is5GhzSupported != network.Is5GhzSupported)
								{
									_oobeSetupHelper.ConnectedWifiNetworkInfo.IsDualBandNetwork = true;
									_logger?.LogInfo(LogLevel.Info, "DualBand is True");
									break;
								}
							}
						}
					}
				}
				// Devices is rebuilt from the new list, in the same way as in Initialize.
				if (_oobeSetupHelper.WifiNetworksList != null)
				{
					foreach (var d in _oobeSetupHelper.WifiNetworksList)
					{
						OobeDeviceVm deviceVm = new OobeDeviceVm(d);
						Devices.Add(deviceVm);
					}
				}
			}

			WaitingForData = false;
		}

		/// <summary>
		/// Clears any device, printer or connection choice made earlier, sets the state to
		/// BeacPrnNotListed and returns to the OobeInitialize page.
		/// </summary>
		public void PrinterNotListedButtonHandler()
		{
			if (_oobeSetupHelper.ExitOobeSetup == false)
			{
				_oobeSetupHelper.CurrentState = OobeProgressStates.BeacPrnNotListed;
				_oobeSetupHelper.CurrentDevice = null;
				_oobeSetupHelper.DiscoveredPrinterInfo = null;
				_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Unknown;
				_oobeSetupHelper.PrinterConnection = PrinterConnectionType.Unknown;

				_oobeSetupHelper.GoToPage(PageId.OobeInitialize, _oobeArgs);
			}
		}

		/// <summary>
		/// A null item, or one without BeaconData, is ignored. Otherwise the Wi-Fi path is chosen
		/// and the printer's data and display name are passed on to the OobePrinterNetwork page.
		/// </summary>
		public void PrinterSelectedHandler(OobeDeviceVm clickedDevice)
		{
			if (_oobeSetupHelper.ExitOobeSetup == false && clickedDevice != null && clickedDevice.BeaconData != null)
			{
				_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
				_oobeSetupHelper.PrinterInfo = clickedDevice.DiscoveredData;
				_oobeSetupHelper.NetworkPrinterDisplayName = clickedDevice.DisplayName;
				_oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);
			}
		}
	}
}
